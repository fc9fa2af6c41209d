#!/usr/bin/env bash
# Starts the BRIVOLIA Competitive Wallboard on this machine: the stand-ins (SQL Server with the databases,
# the 3CX relay, the licence key manager) and then the program itself (Program.Main) on http://127.0.0.1:7250.
# Ctrl+C stops everything. Data is kept in .data/ (delete it for a fresh start).
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)
dotnet build BRIVOLIACompetitiveWallboard.sln -v quiet -nologo

pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT
wait_for_port() { for _ in $(seq 1 120); do (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 0.5; done; echo "port $1 did not open" >&2; exit 1; }

mkdir -p .data
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServerStandIn.dll --port 14330 --data .data/sql \
  --script "BRIVOLIA Competitive Wallboard=002_BRIVOLIACompetitiveWallboard/Database/Wallboard.sql" \
  --script "BRIVOLIA Custom Presence Status=002_BRIVOLIACompetitiveWallboard/Database/CustomPresence.sql" \
  --script "Exporter=stubs/Exporter/Exporter.sql" & pids+=($!)
# The relay copies each ended call into the Exporter database, as the Exporter product does.
(cd stubs/Relay/bin/Debug/net10.0 && exec dotnet Relay.dll --port 7260 \
  "--Relay:ExporterConnectionString=Server=127.0.0.1,14330;Database=Exporter;User Id=sa;Password=StandIn-2026;Encrypt=False;TrustServerCertificate=True") & pids+=($!)
(cd stubs/KeyManager/bin/Debug/net10.0 && exec dotnet KeyManager.dll --urls http://127.0.0.1:7270) & pids+=($!)
wait_for_port 14330; wait_for_port 7260; wait_for_port 7270

echo "Open http://127.0.0.1:7250/"
# From its output folder, where its settings are and where the Logs page looks for the log files; its web root
# (wwwroot) must be a folder from the first start, for api/FileUpload.
cd 002_BRIVOLIACompetitiveWallboard/bin/Debug/net10.0 && mkdir -p wwwroot && ASPNETCORE_ENVIRONMENT=Development ./BRIVOLIA_Competitive_Wallboard
