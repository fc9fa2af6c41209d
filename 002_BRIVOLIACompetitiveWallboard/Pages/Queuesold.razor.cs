/*
 * Shows a live table of call-queue statistics, reloads it on demand or on a push from a SignalR
 * hub, and can also rebuild the stored queue list from the phone system. Rows come from
 * `_dataAccess.GetAllQueueData_Info` into the `queueInfo` field, and `BuildRenderTree` draws that
 * field by hand. After the first render the page connects to the hub and starts a one-second
 * timer. A hub message only raises `RefreshIntervalEnable`, and the next timer tick does the
 * reload. Without messages the tick counter forces a reload after about a thousand ticks. The
 * Reload button rewrites the queue tables through one SQL connection and then calls a JavaScript
 * page refresh.
 */
using _BRIVOLIA_Competitive_Wallboard;
using _BRIVOLIA_Competitive_Wallboard.Data;
using _BRIVOLIA_Competitive_Wallboard.Models;
using _BRIVOLIA_Competitive_Wallboard.Settings;
using _BRIVOLIA_Competitive_Wallboard.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Data.SqlClient;
using Microsoft.JSInterop;
using Serilog;
using System.Data;
using Timer = System.Timers.Timer;

namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    /// <summary>
    /// The page uses the shared main layout. It renders through the hand-written `BuildRenderTree`
    /// below, not through Razor markup.
    /// </summary>
    [Layout(typeof(Shared.MainLayout))]
    [Route("/Queuesold")]
    public class Queues : ComponentBase, IDisposable
    {

        /// <summary>
        /// Serilog logger tagged with this class as its source context. Each catch block writes
        /// only the exception message to it.
        /// </summary>
        readonly ILogger _log = Log.ForContext<Queues>();
        [Inject]
        public IDataAccess _dataAccess { get; set; }

        public Queues()
        {
        }

        /// <summary>
        /// Stays null until the first load succeeds. While it is null, `BuildRenderTree` renders an
        /// empty table body.
        /// </summary>
        private List<QueueData>? queueInfo;
        /// <summary>
        /// Pixel size for the data table font. `OnAfterRenderAsync` overwrites it from the
        /// settings, so the first render always uses 15.
        /// </summary>
        private int FontSize = 15;

        /// <summary>
        /// Counts timer ticks since the last reload. `Refresh` compares it with 1000 to force a
        /// periodic reload.
        /// </summary>
        private int RefreshCount;
        /// <summary>
        /// Set by the hub callback and cleared by `Refresh`. The hub thread and the timer thread
        /// share it, and the timer turns it into a reload within about one second.
        /// </summary>
        private bool RefreshIntervalEnable = false;
        [Inject] private NavigationManager? NavigationManager { set; get; }
        [Inject] private IUserSettings? _mySettings { set; get; }

        [Inject] IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// An empty selection passed to every data load call. How the data layer treats an empty
        /// selection is decided there.
        /// </summary>
        private IEnumerable<QueueDisplayInfo> SelectedQueuesItems = new List<QueueDisplayInfo>();
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // On failure the exception is only logged, so the page still renders, with headers
                // and no rows.
                queueInfo = await _dataAccess.GetAllQueueData_Info(SelectedQueuesItems);
                StateHasChanged();

            }
            catch (Exception ex)
            {
                _log.Error("Page: Queues.razor.cs; Method:OnInitializedAsync() : " + ex.Message);

            }
        }

        Timer queuestimer;
        /// <summary>
        /// Timer callback. It runs on a thread-pool thread, not on the renderer's thread, which is
        /// why `Refresh` pushes re-renders through `InvokeAsync`.
        /// </summary>
        public Task TimerTickManager()
        {
            try
            {
                // `Refresh` is async void and is not awaited, so this returns at its first await.
                // Errors after that point are logged inside `Refresh` itself.
                Refresh();
            }
            catch (Exception ex)
            {
                _log.Error("Page: Queues.razor.cs; Method:TimerTickManager() : " + ex.Message);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called once per tick. It reloads when a hub message has raised the flag, or when the
        /// counter passes 1000.
        /// </summary>
        private async void Refresh()
        {
            try
            {
                // The hub branch resets the counter and returns early, so the next periodic reload
                // is a full 1000+ ticks after any push-driven reload.
                if (RefreshIntervalEnable)
                {
                    RefreshCount = 0;
                    RefreshIntervalEnable = false;
                    // The flag is cleared before this await, so a hub message that arrives during
                    // the load triggers one more reload on a later tick.
                    queueInfo = await _dataAccess.GetAllQueueData_Info(SelectedQueuesItems);
                    // `StateHasChanged` must run on the component's dispatcher, and this code runs
                    // on a timer thread.
                    InvokeAsync(StateHasChanged);
                    return;
                }
                else
                {
                    if (RefreshCount > 1000)
                    {
                        RefreshCount = 0;
                        RefreshIntervalEnable = false;
                        queueInfo = await _dataAccess.GetAllQueueData_Info(SelectedQueuesItems);
                        InvokeAsync(StateHasChanged);
                    }
                }
                // Also runs after the periodic reload above, since that branch does not return.
                RefreshCount = RefreshCount + 1;
            }
            catch (Exception ex)
            {
                _log.Error("Page:Wallboard; Method:Refresh;Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Stops the timer before disposing it, so no further ticks start. The hub connection is
        /// then disposed asynchronously; async void means the caller does not wait for it.
        /// </summary>
        public async void Dispose()
        {

            if (queuestimer != null)
            {
                queuestimer.Stop();
                queuestimer.Dispose();
                queuestimer = null;
            }

            if (hubConnection is not null)
            {
                await hubConnection.DisposeAsync();
            }
        }

        /// <summary>
        /// Called once, from the first-render block of `OnAfterRenderAsync`.
        /// </summary>
        private void InitTimer()
        {
            try
            {
                queuestimer = new Timer();
                // Each elapsed event runs on a thread-pool thread, and ticks can overlap if a
                // reload takes longer than the interval.
                queuestimer.Elapsed += async (sender, e) => await TimerTickManager();
                // Interval in milliseconds. It sets the one-second tick that both the hub flag
                // check and the 1000-tick counter depend on.
                queuestimer.Interval = 1000;
                queuestimer.Start();
            }
            catch (Exception ex)
            {
                _log.Error("Page: Queues.razor.cs; Method:InitTimer() : " + ex.Message);
            }

        }

        /// <summary>
        /// Maps null and `DBNull.Value` to 0 and passes other values through `Convert.ToInt32`. For
        /// example "42" gives 42, while a non-numeric string throws `FormatException` to the
        /// caller.
        /// </summary>
        public int CheckIntNull(Object item)
        {
            int value = 0;
            if (item == null)
                value = 0;
            else if (item == DBNull.Value)
                value = 0;
            else
                value = Convert.ToInt32(item);
            return value;
        }

        /// <summary>
        /// Maps null, `DBNull.Value` and values that convert to an empty string to false. Other
        /// values go through `Convert.ToBoolean`, so "True" or the integer 1 gives true, but the
        /// string "1" throws `FormatException`.
        /// </summary>
        public bool CheckBooleanNull(Object item)
        {
            bool value = false;
            if (item == null)
                value = false;
            else if (item == DBNull.Value)
                value = false;
            else if (Convert.ToString(item) == string.Empty)
                value = false;
            else
                value = Convert.ToBoolean(item);
            return value;
        }

        /// <summary>
        /// Click handler for the Reload button. It returns false only when one of the awaited calls
        /// throws.
        /// </summary>
        public async Task<bool> ReloadQueueData()
        {
            try
            {
                // The bool result of this call is not checked, so the JavaScript refresh below
                // still runs when it returns false.
                await ReloadQueueDetailsFrom3CX();
                // Only runs after the database rewrite has finished, so the reloaded page sees the
                // updated tables.
                await RefreshQueuesPage();
            }
            catch (Exception ex)
            {
                _log.Error("Page: Queues.razor.cs; Method:ReloadQueueData() : " + ex.Message);
                return false;
            }
            return true;

        }

        /// <summary>
        /// Rebuilds the shared static `WallboardServiceLibrary.queueList` from the phone system's
        /// current queues, and updates agents and summary rows for each queue over one connection.
        /// It returns false on any error.
        /// </summary>
        private async Task<bool> ReloadQueueDetailsFrom3CX()
        {

            // The shared dictionary is replaced before anything is fetched. If a later step fails,
            // other readers of `queueList` see an empty or partly filled map.
            WallboardServiceLibrary.queueList = new Dictionary<string, string>();
            try
            {
                // `.Result` blocks this thread until the fetch on the thread pool completes. A
                // failure there arrives wrapped in an `AggregateException` and is caught by the
                // outer catch.
                var totalQueues = Task.Run(() => { return WallboardServiceLibrary.rsClient.GetQueuesMinimalInfo(4); }).Result;
                await using var connection = new SqlConnection(_mySettings.ConnectionString);
                try
                {
                    await connection.OpenAsync();
                    foreach (var queueInfo in totalQueues)
                    {
                        // The loop variable hides the `queueInfo` field, so the table shown on the
                        // page is not changed here. Only the database and `queueList` are.
                        await _dataAccess.UpdateQueueAgents(queueInfo, connection);
                        await _dataAccess.InsertQueueCallLogSummary(queueInfo.Number, queueInfo.Name, connection);

                        // `Dictionary.Add` throws if the same queue number appears twice. That
                        // lands in the inner catch, returns false, and skips the remaining queues
                        // and the delete step.
                        WallboardServiceLibrary.queueList.Add(queueInfo.Number, queueInfo.Name);
                        if (_mySettings.Mydebug)
                        {
                            _log.Information("Queue Number : " + queueInfo.Number + "\n Queue Name " + queueInfo.Name);
                        }
                    }

                    //remove any queues that we no longer need to monitor
                    await _dataAccess.DeleteQueuesInQueueCallLogSummary(WallboardServiceLibrary.queueList, connection);
                }
                catch (Exception ex)
                {
                    _log.Error("Page: Queues.razor.cs; Method:ReloadQueueDetailsFrom3CX() : " + ex.Message);
                    return false;
                }
                finally
                {
                    // Closes the connection only if it is still open. `await using` then disposes
                    // it on leaving the outer block.
                    if (connection.State == ConnectionState.Open)
                    {
                        await connection.CloseAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page: Queues.razor.cs; Method:ReloadQueueDetailsFrom3CX() : " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Syncs the `QueueCallLogSummaryInfo` table with the given map of number to name. It
        /// deletes rows for numbers not in the map, inserts new numbers, and updates names for
        /// existing ones. It opens the connection if needed but leaves it open, since the caller
        /// owns it.
        /// </summary>
        private void CreateOrUpdateQueueCallLogSummaryInfo(Dictionary<string, string> queueInfo, SqlConnection connection)
        {
            List<string> lstQueues = new List<string>();
            string strQueueNumbersToDelete = string.Empty;

            try
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                // `GetString(0)` throws if a stored `QueueNumber` is NULL; the outer catch then
                // logs it and skips the whole sync.
                string savedQueues = "SELECT QueueNumber FROM QueueCallLogSummaryInfo ";
                using (SqlCommand command = new SqlCommand(savedQueues, connection))
                {
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                lstQueues.Add(reader.GetString(0));
                            }
                        }
                    }
                }


                var queuesToDelete = lstQueues.Where(kvp => !queueInfo.Keys.Contains(kvp)).ToList();
                DeleteQueuesInQueueCallLogSummaryInfo(connection, queuesToDelete);

                foreach (var kvp in queueInfo)
                {
                    if (!lstQueues.Contains(kvp.Key))
                    {
                        // Queues whose name contains "VT-CFD" are neither inserted nor renamed. An
                        // existing row for such a number is still kept, because it is in the map
                        // and so escapes the delete.
                        if (!kvp.Value.Contains("VT-CFD"))
                        {
                            string sqlinsert = @"INSERT INTO QueueCallLogSummaryInfo 
                                (QueueNumber,QueueName) VALUES(@QueueNumber, @QueueName)";
                            using (SqlCommand command = new SqlCommand(sqlinsert, connection))
                            {
                                command.Parameters.Add("@QueueNumber", SqlDbType.NVarChar).Value = kvp.Key;
                                command.Parameters.Add("@QueueName", SqlDbType.NVarChar).Value = kvp.Value;
                                int RowsAffected = command.ExecuteNonQuery();
                            }
                        }
                    }
                    else
                    {
                        if (!kvp.Value.Contains("VT-CFD"))
                        {
                            string strupdate = @"UPDATE QueueCallLogSummaryInfo SET 
                                QueueName = @QueueName WHERE QueueNumber = @QueueNumber";
                            using (SqlCommand commandupdate = new SqlCommand(strupdate, connection))
                            {
                                commandupdate.Parameters.Add("@QueueNumber", SqlDbType.NVarChar).Value = kvp.Key;
                                commandupdate.Parameters.Add("@QueueName", SqlDbType.NVarChar).Value = kvp.Value;
                                int rowsAffected = commandupdate.ExecuteNonQuery();
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Page: Queues.razor.cs; Method:CreateOrUpdateQueueCallLogSummaryInfo() : " + ex.Message);
            }


        }

        /// <summary>
        /// Deletes the listed queue numbers in one parameterized statement with one parameter per
        /// entry. A null or empty list leaves `result` empty, and nothing is sent.
        /// </summary>
        private void DeleteQueuesInQueueCallLogSummaryInfo(SqlConnection sqlConn, List<string> queueList)
        {
            string result = string.Empty;
            try
            {
                if (queueList != null)
                {
                    if (queueList.Count > 0)
                    {
                        // Builds the IN-list placeholders. For two entries the loop yields
                        // "@QueueNumber0,@QueueNumber1," and the next step trims the trailing
                        // comma.
                        for (int i = 0; i <= queueList.Count - 1; i++)
                        {
                            result = result + "@QueueNumber" + i + ",";
                        }
                        if (!string.IsNullOrEmpty(result))
                            result = result.Remove(result.Length - 1);
                    }
                }

                if (!string.IsNullOrEmpty(result))
                {
                    if (sqlConn.State != ConnectionState.Open)
                    {
                        sqlConn.Open();
                    }
                    // Only placeholder names are joined into the SQL text. The queue numbers
                    // themselves go in as parameters below, with indexes that match the
                    // placeholders built above.
                    string deleteQuery = "DELETE FROM QueueCallLogSummaryInfo WHERE [QueueNumber] IN (" + result + ")";
                    using (SqlCommand command = new SqlCommand(deleteQuery, sqlConn))
                    {
                        for (int i = 0; i <= queueList.Count - 1; i++)
                        {
                            // A null entry is sent as `DBNull`. It matches nothing, since `IN`
                            // never matches NULL.
                            command.Parameters.Add("@QueueNumber" + i, SqlDbType.NVarChar).Value = (object)queueList[i] ?? DBNull.Value;
                        }
                        int RowsAffected = command.ExecuteNonQuery();
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error("Page: Queues.razor.cs; Method:DeleteQueuesInQueueCallLogSummaryInfo() : " + ex.Message);

            }

        }

        /// <summary>
        /// Builds the page by hand. Sequence numbers are fixed per source position, and Blazor's
        /// diff uses them to match elements between renders, so reordering calls requires
        /// renumbering.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "html");
            builder.OpenElement(1, "body");

            // Toolbar: a one-row table holding the Reload button, coloured with the settings'
            // `GridColor`.
            builder.OpenElement(2, "table");
            builder.AddAttribute(3, "width", "100%");
            builder.AddAttribute(4, "style", "border:none !important;");
            builder.OpenElement(5, "tr");
            builder.OpenElement(6, "td");
            builder.AddAttribute(7, "style", "width:10%; text-align:right");
            builder.OpenElement(8, "input");
            builder.AddAttribute(9, "type", "button");
            builder.AddAttribute(10, "style", "color:white; background-color:" + _mySettings.GridColor);
            builder.AddAttribute(11, "value", "Reload");
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ReloadQueueData()));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // The four closes end input, td, tr and the toolbar table, in that order.
            builder.CloseElement();

            // Data section: a bordered div holding a table whose font size comes from `FontSize`.
            builder.AddMarkupContent(13, "\r\n    ");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "style", "border: 1px solid #dee2e6;color: white;font-size: 15px;");
            builder.OpenElement(16, "table");
            builder.AddAttribute(17, "class", "table ");
            builder.AddAttribute(18, "style", "border: 1px solid #dee2e6; color: white; font-size: " + FontSize.ToString() + "px;");

            builder.OpenElement(19, "thead");
            builder.AddAttribute(20, "style", "line-height: 0.4;background-color:" + _mySettings.GridColor + " !important");
            builder.AddMarkupContent(21, "<tr><th>Queue Number</th>\r\n                    <th>Queue Name</th>\r\n                    <th>Calls Waiting</th>\r\n                    <th>Agents Available</th>\r\n                    <th>Agents Busy</th>\r\n                    <th>Answered Calls</th>\r\n                    <th>Abandoned Calls</th>\r\n                    <th>Total Calls Today</th>\r\n                    <th>Average Wait Time</th></tr>");
            builder.CloseElement();

            builder.AddMarkupContent(22, "\r\n            ");
            builder.OpenElement(23, "tbody");
            builder.AddAttribute(24, "style", "color: black;");
            // Rows use the same sequence numbers on every loop pass, which Blazor expects for
            // repeated content. Rows are matched by position, since no keys are set.
            if (queueInfo != null)
            {
                foreach (var queue in queueInfo)
                {
                    builder.OpenElement(25, "tr");
                    // Each cell takes three sequence numbers (element, style, content), so the
                    // nine cells use 26 to 52, and the numbering after the loop continues at 53.
                    AddQueueCell(builder, 26, queue.QueueNumber, "padding-top: 5px !important");
                    AddQueueCell(builder, 29, queue.QueueName, "padding-top: 5px !important; text-align:left !important;");
                    AddQueueCell(builder, 32, queue.CallsWaiting, "padding-top: 5px !important");
                    AddQueueCell(builder, 35, queue.AgentsAvailable, "padding-top: 5px !important");
                    AddQueueCell(builder, 38, queue.AgentsBusy, "padding-top: 5px !important");
                    AddQueueCell(builder, 41, queue.AnsweredCalls, "padding-top: 5px !important");
                    AddQueueCell(builder, 44, queue.AbandonedCalls, "padding-top: 5px !important");
                    AddQueueCell(builder, 47, queue.TotalCallsToday, "padding-top: 5px !important");
                    AddQueueCell(builder, 50, queue.AverageWaitTime, "padding-top: 5px !important");
                    builder.CloseElement();
                }
            }
            // Closes tbody, the data table and the div; the next two close body and html.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(53, "\r\n");
            // The style block is emitted after the closing html element, so it sits outside the
            // html and body elements the page builds.
            builder.AddMarkupContent(54, QueuesPageStyle);
        }

        /// <summary>
        /// Writes one td with an inline style and the value as text content, taking sequence
        /// numbers `sequence` to `sequence+2`.
        /// </summary>
        private static void AddQueueCell(RenderTreeBuilder builder, int sequence, object? value, string style)
        {
            builder.OpenElement(sequence, "td");
            builder.AddAttribute(sequence + 1, "style", style);
            builder.AddContent(sequence + 2, value);
            builder.CloseElement();
        }

        /// <summary>
        /// Page-wide CSS injected as raw markup on every render. The even-row shading and centred
        /// cells shape the data table.
        /// </summary>
        private const string QueuesPageStyle = @"<style type=""text/css"">

    .content {
        padding-top: 0.1rem !important;
    }

    .top-row {
        height: 3.5rem;
    }

    tfoot {
        color: black;
        font-size: 17px;
    }

    .main {
        overflow: hidden;
        overflow-x: scroll;
    }

    th {
        padding-bottom: 25px;
        word-break: break-word;
        line-height: 1.1;
        text-align: center;
        font-weight: normal !important;
    }

    th, td {
        text-align: left;
        padding: 8px;
    }

    table {
        border-collapse: collapse;
        border-spacing: 0;
        width: 100%;
        border: 1px solid #ddd;
    }

    tr:nth-child(even) {
        background-color: #E5E7E9;
    }

    .table thead th {
        border-left: 1px solid #dee2e6;
        /*  background: #0078d4;*/
        color: white;
        font-size: 14px;
        font-weight: normal;
        font-family: 'Source Sans Pro', 'Helvetica Neue', Helvetica, Arial, sans-serif !important;
    }

    .table td {
        text-align: center;
        padding: 0;
        border-left: 1px solid #dee2e6;
    }

    .pl-4, .px-4 {
        padding-left: 0.5rem !important;
    }

    html, body {
        font-family: 'Source Sans Pro', 'Helvetica Neue', Helvetica, Arial, sans-serif !important;
        font-size: 14px;
        font-weight: 300;
        color: rgb(88, 102, 110);
        background-color: #F0F3F4;
    }

    ul ul a {
        font-size: 0.9em !important;
        padding-left: 30px !important;
        background: #6d7fcc;
    }

    ul.CTAs {
        padding: 20px;
    }

        ul.CTAs a {
            text-align: center;
            font-size: 0.9em !important;
            display: block;
            border-radius: 5px;
            margin-bottom: 5px;
        }

    a.download {
        background: #fff;
        color: #7386D5;
    }

    a.article,
    a.article:hover {
        background: #6d7fcc !important;
        color: #fff !important;
    }

    /* ---------------------------------------------------
                                            CONTENT STYLE
                                        ----------------------------------------------------- */

    #content {
        width: 100%;
        padding: 20px;
        min-height: 100vh;
        transition: all 0.3s;
    }

    /* ---------------------------------------------------
                                            MEDIAQUERIES
                                        ----------------------------------------------------- */


    .col-sm-3 {
        max-width: 100% !important;
    }

    .table thead th {
        border-left: 1px solid #dee2e6;
        border-bottom: 1px solid #dee2e6 !important;
        text-align: center;
    }
</style>";


        HubConnection? hubConnection;
        /// <summary>
        /// True only while the hub connection exists and reports Connected.
        /// </summary>
        public bool IsConnected => hubConnection?.State == HubConnectionState.Connected;
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                // Empty or missing FontSize falls back to 15. A non-numeric value throws here,
                // before the first-render block, so on the first render the hub and timer would
                // then not be set up.
                FontSize = _mySettings.FontSize == null || _mySettings.FontSize == "" ? 15 : Convert.ToInt32(_mySettings.FontSize);
                if (firstRender)
                {
                    // Built once, on the first render, because `NavigationManager` turns the
                    // relative hub path into an absolute URL the client can reach.
                    hubConnection = new HubConnectionBuilder()
                    .WithUrl(NavigationManager.ToAbsoluteUri("/LanvoLixCWallboardHub"))
                    .Build();
                    // The user and message arguments are ignored. Any `UpdateWallboardUI` push
                    // just marks the data stale for the next timer tick.
                    hubConnection.On<string, string>("UpdateWallboardUI", (user, message) =>
                    {
                        RefreshIntervalEnable = true;
                    });

                    // The timer starts before the hub connects, so the periodic reload runs even
                    // if `StartAsync` fails.
                    InitTimer();
                    await hubConnection.StartAsync();
                }
                await base.OnAfterRenderAsync(firstRender);
            }
            catch (Exception ex)
            {
                _log.Error("Page: Queues.razor.cs; Method:OnAfterRenderAsync() : " + ex.Message);
            }
        }
        /// <summary>
        /// Calls a JavaScript function named `RefreshQueuesPage`, which must be defined on the
        /// hosting page. If it is missing, the JS interop call throws, and `ReloadQueueData`
        /// catches it and returns false.
        /// </summary>
        protected async Task<bool> RefreshQueuesPage()
        {
            await JSRuntime.InvokeVoidAsync("RefreshQueuesPage");
            return true;
        }
    }
}
