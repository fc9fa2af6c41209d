/*
 * Extension methods that run a command string through bash or cmd.exe, wait for it to finish, and
 * return everything it wrote to standard output; DOS also echoes that output to the console.
 */
using System.Diagnostics;

namespace LanvoLix.Licensing
{
    public static class ShellHelper
    {
        public static string Bash(this string cmd)
        {
            // Only double quotes are escaped, so bash still parses the text inside the quotes: $,
            // backticks and backslashes keep their meaning.
            var escapedArgs = cmd.Replace("\"", "\\\"");

            var process = new Process()
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "/bin/bash",
                    Arguments = $"-c \"{escapedArgs}\"",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                }
            };
            process.Start();
            // Standard output is read to the end before WaitForExit, so a child that fills the
            // pipe buffer is not left blocked; standard error is not redirected.
            string result = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
    
            return result;
        }

        public static string DOS(this string cmd)
        {
            var escapedArgs = cmd.Replace("\"", "\\\"");

            var process = new Process()
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "cmd.exe",
                    Arguments = @"/C """+escapedArgs+@"""",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                }
            };
            process.Start();
            string result = process.StandardOutput.ReadToEnd();    
            System.Console.Write(result);                 
            process.WaitForExit();

            return result;
        }


        
    }
}
