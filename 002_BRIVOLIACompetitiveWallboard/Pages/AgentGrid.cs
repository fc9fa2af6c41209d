/*
 * Renders a live agent wallboard table in which each row is one active agent of the default
 * extension group, read from the call log summary joined to the agent settings, and the footer
 * shows sums over all rows. GetAllAgentData fills both the row list and the running-total fields
 * in one pass over one query, so the body and the footer are built from the same load. A server
 * timer reloads the data every few seconds and asks for a re-render. Each render is followed by a
 * call to a script function that receives the current rows. Which columns appear, and in what
 * order, comes from two comma-separated settings, split at initialization and shared by the
 * header, body and footer loops.
 */
namespace _BRIVOLIA_Competitive_Wallboard.Pages
{
    using _BRIVOLIA_Competitive_Wallboard.Settings;
    using _BRIVOLIA_Competitive_Wallboard.Shared;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.JSInterop;
    using System.Data.SqlClient;
    using System.Text;

    /// <summary>
    /// Routable page at /AgentGrid inside MainLayout. It owns a timer, so it implements
    /// IDisposable, and the framework disposes it when the page goes away, which ends the refresh
    /// loop.
    /// </summary>
    [Layout(typeof(MainLayout))]
    [Route("/AgentGrid")]
    public class AgentGrid : ComponentBase, IDisposable
    {
        /// <summary>
        /// Server-side refresh timer. It is created on the first render and stopped in Dispose, and
        /// it is null until then, which is why Dispose uses null-conditional calls.
        /// </summary>
        private System.Timers.Timer queuestimer;
        [Inject] private IJSRuntime JsRuntime { get; set; }
        private bool status = true;
        /// <summary>
        /// Inline display styles for the two slider buttons. IconSliderbar and Sliderbar always set
        /// them to opposite values, so one button of the pair is shown and the other hidden.
        /// </summary>
        public string btnAction = "display: none;";
        public string btnActionSlider = "display: block;";
        /// <summary>
        /// Rows of the latest load, in query order. Each refresh assigns a new list instead of
        /// editing this one. The body loop and the script call both read whatever list is current.
        /// </summary>
        List<AgentData> objAgent;
        /// <summary>
        /// Loads the first rows before the first render by blocking on a pool task, so the table
        /// has data on its first paint. Any exception here is swallowed, and the page then renders
        /// with whatever settings and rows were already set.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                objAgent = Task.Run(() => this.GetAllAgentData("")).Result.ToList();
                // VisibleItems is a comma list of group keys such as Photo, OutboundCalls or
                // Presence. VisibleItemsSub holds keys made of a group key, one space and a part,
                // such as OutboundCalls Day. These arrays live in static settings, and every loop
                // in BuildRenderTree follows their order.
                MySettings.VisibleColumns = MySettings.VisibleItems.Split(",");
                MySettings.VisibleSubColumns = MySettings.VisibleItemsSub.Split(",");
                // Re-reads the font size after construction. The field initializer near the end of
                // the class already read it once, and this value feeds the table's inline
                // font-size.
                FontSize = Convert.ToInt32(MySettings.FontSize);
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// Running totals over all rows of the latest load. They are zeroed at the start of
        /// GetAllAgentData, summed row by row, and read by the footer through AddTotalCell and
        /// AddTotalSubCell.
        /// </summary>
        private double OutboundCallsDay = 0;
        private double OutboundCallsWeek = 0;
        private double OutboundCallsMonth = 0;
        private double QuotaDay = 0;
        private double QuotaWeek = 0;
        private double QuotaMonth = 0;
        private double InboundCallsDay = 0;
        private double InboundCallsWeek = 0;
        private double InboundCallsMonth = 0;
        private double InBoundDayQuota = 0;
        private double InBoundMonthQuota = 0;
        private double InBoundWeekQuota = 0;
        private double OutboundCallAttempts = 0;
        private double MissedCalls = 0;
        private double TotalCallsInbound = 0;
        private double TotalCallsOutbound = 0;
        /// <summary>
        /// Runs on a timer thread. It waits one second, reloads all rows synchronously, then hands
        /// StateHasChanged to InvokeAsync, because a component may only re-render on its renderer's
        /// dispatcher. The returned task is already complete, and the render it queues is not
        /// awaited.
        /// </summary>
        public Task TimerTickManager()
        {
            Thread.Sleep(1000);
            objAgent = Task.Run(() => this.GetAllAgentData("")).Result.ToList();
            InvokeAsync(StateHasChanged);
            return Task.CompletedTask;
        }
        /// <summary>
        /// Starts a repeating 3000 ms timer whose Elapsed handler calls TimerTickManager, so each
        /// tick reloads the data one second after it fires. It is called only from the first
        /// OnAfterRenderAsync, so a page instance starts one timer.
        /// </summary>
        private void InitTimer()
        {
            try
            {
                queuestimer = new System.Timers.Timer(3000);
                queuestimer.Elapsed += async delegate (object sender, System.Timers.ElapsedEventArgs e)
                {
                    await this.TimerTickManager();
                };
                queuestimer.Start();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Stops and releases the timer so no further ticks reload data or queue renders for this
        /// page. It also works before the timer exists, thanks to the null-conditional calls.
        /// </summary>
        public void Dispose()
        {
            queuestimer?.Stop();
            queuestimer?.Dispose();
        }

        /// <summary>
        /// Runs one query and builds one AgentData per row while adding that row's counts into the
        /// total fields. The totals are zeroed first, so they cover only this load: two agents with
        /// OutboundCallsDay 12 and 5 give a footer day total of 17. Errors are logged through the
        /// static Serilog logger and not rethrown, so the caller still gets a list, holding the
        /// rows read before the failure.
        /// </summary>
        public List<AgentData> GetAllAgentData(string filterList)
        {
            var list = new List<AgentData>();
            try
            {
                OutboundCallsDay = 0;
                OutboundCallsWeek = 0;
                OutboundCallsMonth = 0;
                QuotaDay = 0;
                QuotaWeek = 0;
                QuotaMonth = 0;
                InboundCallsDay = 0;
                InboundCallsWeek = 0;
                InboundCallsMonth = 0;
                InBoundDayQuota = 0;
                InBoundMonthQuota = 0;
                InBoundWeekQuota = 0;
                OutboundCallAttempts = 0;
                MissedCalls = 0;
                TotalCallsInbound = 0;
                TotalCallsOutbound = 0;
                // The using block closes the connection even when a read throws. The explicit
                // Close further down runs only on the normal path.
                using (var connection = new SqlConnection(MySettings.ConnectionString))
                {
                    var sb = new StringBuilder();
                    // Joins each call-log summary row to its agent settings by extension. It keeps
                    // only agents whose status row is active and whose group is __DEFAULT__. It
                    // orders by daily outbound calls, highest first, and the list keeps that
                    // order, so the top table row has the most outbound calls today.
                    sb.Append(" SELECT [CallLogSummary].[LastCallEnd],[CallLogSummary].[Extension],[Agent].[AgentName], [Photo] as PicturePath, [CallLogSummary].[OutboundCallsDay],");
                    sb.Append(" [CallLogSummary].[OutboundCallsWeek],[CallLogSummary].[OutboundCallsMonth],\t[Agent].[QuotaDay], [Agent].[QuotaWeek], ");
                    sb.Append(" [Agent].[QuotaMonth],[CallLogSummary].[OutboundCallAttempts],[CallLogSummary].[MissedCalls], InboundCallsAverageLength, OutboundCallsAverageLength, ");
                    sb.Append("   [CallLogSummary].[InboundCallsDay],[CallLogSummary].[InboundCallsWeek],[CallLogSummary].[InboundCallsMonth],[Agent].[InBoundDayQuota], ");
                    sb.Append(" [Agent].[InBoundMonthQuota],[Agent].[InBoundWeekQuota],[CallLogSummary].[TalkTimeInbound],[CallLogSummary].[TalkTimeOutbound], ");
                    sb.Append(" [CallLogSummary].[TalkTimeTotal],[CallLogSummary].[TotalCallsInbound],[CallLogSummary].[TotalCallsOutbound], ");
                    sb.Append(" [CallLogSummary].idleTimetoday, [CallLogSummary].idleTimeCurrent, [CallLogSummary].InboundPercentage, [CallLogSummary].OutboundPercentage, ");
                    sb.Append(" [CallLogSummary].[PhoneStatus],[Agent].[Presence],[Agent].PresenceChangeTime   ");
                    sb.Append(" FROM [CallLogSummary] INNER JOIN [Agent] ON [Agent].Extension = [CallLogSummary].Extension  ");
                    sb.Append(" INNER JOIN AgentStatus ON AgentStatus.Extension = [Agent].Extension  INNER JOIN ExtensionGroup ON AgentStatus.GroupName = ExtensionGroup.GroupName  ");
                    sb.Append("   WHERE ExtensionGroup.GroupName = '__DEFAULT__' AND AgentStatus.Active = 1  ORDER BY [CallLogSummary].[OutboundCallsDay] DESC  ");
                    var cmd = new SqlCommand(sb.ToString(), connection);
                    connection.Open();
                    var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        var item = new AgentData();
                        // The element ids for the three timer cells are the extension plus a fixed
                        // suffix. Extension 101 gives 101IdPrescence, 101IdCurrent and 101IdToday,
                        // so the ids differ per agent as long as extensions do.
                        item.IdPrescence = reader["Extension"].ToString() + "IdPrescence";
                        item.IdCurrent = reader["Extension"].ToString() + "IdCurrent";
                        item.IdToday = reader["Extension"].ToString() + "IdToday";
                        item.IdPrescence = reader["Extension"].ToString() + "IdPrescence";
                        item.Extension = reader["Extension"].ToString();
                        item.AgentName = reader["AgentName"].ToString();
                        item.PicturePath = reader["PicturePath"].ToString();
                        item.OutboundCallsDay = reader["OutboundCallsDay"].ToString();
                        item.OutboundCallsMonth = reader["OutboundCallsMonth"].ToString();
                        item.OutboundCallsWeek = reader["OutboundCallsWeek"].ToString();
                        // Each count is parsed from its text with Convert.ToInt32. A value that is
                        // not an integer throws, which ends the loop and leaves this row out of
                        // the list. Any counts of this row already added above it stay in the
                        // totals.
                        OutboundCallsDay += Convert.ToInt32(reader["OutboundCallsDay"].ToString());
                        OutboundCallsWeek += Convert.ToInt32(reader["OutboundCallsWeek"].ToString());
                        OutboundCallsMonth += Convert.ToInt32(reader["OutboundCallsMonth"].ToString());
                        QuotaDay += Convert.ToInt32(reader["QuotaDay"].ToString());
                        QuotaWeek += Convert.ToInt32(reader["QuotaWeek"].ToString());
                        QuotaMonth += Convert.ToInt32(reader["QuotaMonth"].ToString());
                        InboundCallsDay += Convert.ToInt32(reader["InboundCallsDay"].ToString());
                        InboundCallsWeek += Convert.ToInt32(reader["InboundCallsWeek"].ToString());
                        InboundCallsMonth += Convert.ToInt32(reader["InboundCallsMonth"].ToString());
                        InBoundDayQuota += Convert.ToInt32(reader["InBoundDayQuota"].ToString());
                        InBoundMonthQuota += Convert.ToInt32(reader["InBoundMonthQuota"].ToString());
                        InBoundWeekQuota += Convert.ToInt32(reader["InBoundWeekQuota"].ToString());
                        OutboundCallAttempts += Convert.ToInt32(reader["OutboundCallAttempts"].ToString());
                        MissedCalls += Convert.ToInt32(reader["MissedCalls"].ToString());
                        TotalCallsInbound += Convert.ToInt32(reader["TotalCallsInbound"].ToString());
                        TotalCallsOutbound += Convert.ToInt32(reader["TotalCallsOutbound"].ToString());
                        item.QuotaDay = reader["QuotaDay"].ToString();
                        item.QuotaWeek = reader["QuotaWeek"].ToString();
                        item.QuotaMonth = reader["QuotaMonth"].ToString();
                        item.OutboundCallAttempts = reader["OutboundCallAttempts"].ToString();
                        item.MissedCalls = reader["MissedCalls"].ToString();
                        item.InboundCallsAverageLength = reader["InboundCallsAverageLength"].ToString();
                        item.OutboundCallsAverageLength = reader["OutboundCallsAverageLength"].ToString();
                        item.InboundCallsDay = reader["InboundCallsDay"].ToString();
                        item.InboundCallsWeek = reader["InboundCallsWeek"].ToString();
                        item.InboundCallsMonth = reader["InboundCallsMonth"].ToString();
                        item.InBoundDayQuota = reader["InBoundDayQuota"].ToString();
                        item.InBoundMonthQuota = reader["InBoundMonthQuota"].ToString();
                        item.InBoundWeekQuota = reader["InBoundWeekQuota"].ToString();
                        item.TalkTimeInbound = reader["TalkTimeInbound"].ToString();
                        item.TalkTimeOutbound = reader["TalkTimeOutbound"].ToString();
                        item.TalkTimeTotal = reader["TalkTimeTotal"].ToString();
                        item.TotalCallsInbound = reader["TotalCallsInbound"].ToString();
                        item.TotalCallsOutbound = reader["TotalCallsOutbound"].ToString();
                        // Today's idle time is taken as stored. Convert.ToDecimal throws on a NULL
                        // column, which ends the read the same way.
                        item.idleTimetoday = Convert.ToDecimal(reader["idleTimetoday"]);
                        // Current idle time is the number of seconds since LastCallEnd when that
                        // column comes back as a DateTimeOffset, converted to local time. Any
                        // other value, such as NULL, falls back to now and gives 0. A call that
                        // ended 90 seconds before the load yields 90.
                        var result = reader["LastCallEnd"] is DateTimeOffset lastCallEnd ? lastCallEnd.LocalDateTime : DateTime.Now;
                        var idletime = (DateTime.Now.Subtract(result)).TotalSeconds;
                        item.idleTimeCurrent = Convert.ToDecimal(idletime);
                        item.InboundPercentage = reader["InboundPercentage"].ToString();
                        item.OutboundPercentage = reader["OutboundPercentage"].ToString();
                        item.PhoneStatus = reader["PhoneStatus"].ToString();
                        item.PresenceStatus = reader["Presence"].ToString();
                        // Presence time follows the same rule with PresenceChangeTime: seconds
                        // since the last presence change, or 0 when the value is not a
                        // DateTimeOffset. The double is turned into text and parsed back by
                        // Convert.ToDecimal, both steps using the current culture.
                        var time = reader["PresenceChangeTime"];
                        var res = time is DateTimeOffset changed ? changed.LocalDateTime : DateTime.Now;
                        var date2 = Convert.ToDateTime(res);
                        item.PresenceTime = Convert.ToDecimal((DateTime.Now.Subtract(date2)).TotalSeconds.ToString());
                        list.Add(item);
                    }
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("Page: AgentGrid.cs; Method:GetAllAgentData() : " + ex.Message);
            }
            return list;
        }

        /// <summary>
        /// Builds the render tree by hand: html, body, a div, and a table with a two-row header,
        /// one body row per agent and one footer row, followed by an inline style block. Every
        /// builder call passes a fixed sequence number, and the helpers add offsets to a base, so
        /// each call site reserves a range. For example, AddGroupHeader at 13 uses 13 to 15, so the
        /// next call starts at 16. Keeping these numbers stable per call site lets the renderer
        /// diff one refresh against the last.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "html");
            __builder.OpenElement(1, "body");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "style");
            __builder.OpenElement(4, "table");
            __builder.AddAttribute(5, "class", "table ");
            // FontSize sets the text size of the whole table in pixels; a value of 18 gives
            // font-size: 18px;.
            __builder.AddAttribute(6, "style", "border: 1px solid #dee2e6; color: white; font-size: " + FontSize.ToString() + "px;");
            __builder.OpenElement(7, "thead");
            __builder.AddAttribute(8, "style", "line-height: 0.4;");

            // In the first header row, single-value columns span both header rows with rowspan 2,
            // while each grouped column gets one cell spanning its sub-columns. A key in
            // VisibleItems that matches no case adds nothing.
            __builder.OpenElement(9, "tr");
            foreach (var column in MySettings.VisibleColumns)
            {
                switch (column)
                {
                    case "Photo":
                        __builder.AddMarkupContent(10, "<th rowspan=\"2\" style=\"padding-bottom: 25px;\">Photo</th>");
                        break;
                    case "Extension":
                        __builder.AddMarkupContent(11, "<th rowspan=\"2\" style=\"padding-bottom: 25px;\">Extension</th>");
                        break;
                    case "AgentName":
                        __builder.AddMarkupContent(12, "<th rowspan=\"2\" style=\"padding-bottom: 25px;\">Agent Name</th>");
                        break;
                    case "OutboundCalls":
                        // The colspan comes from a count in settings, not from the sub keys
                        // actually listed. OutboundCallsCount, for example, must equal the number
                        // of OutboundCalls keys in VisibleItemsSub for this header to line up with
                        // the cells below it, and the same holds for every group.
                        AddGroupHeader(__builder, 13, MySettings.OutboundCallsCount, "Outbound Calls ");
                        break;
                    case "OutboundQuota":
                        AddGroupHeader(__builder, 16, MySettings.OutboundQuotaCount, "Outbound Quota");
                        break;
                    case "InboundCalls":
                        AddGroupHeader(__builder, 19, MySettings.InboundCallsCount, "Inbound Calls");
                        break;
                    case "InboundQuota":
                        AddGroupHeader(__builder, 22, MySettings.InboundQuotaCount, "Inbound Quota");
                        break;
                    case "AverageLength":
                        AddGroupHeader(__builder, 25, MySettings.AverageLengthCount, "Average Length");
                        break;
                    case "TalkTime":
                        AddGroupHeader(__builder, 28, MySettings.TalkTimeCount, "Talk Time");
                        break;
                    case "Percentage":
                        AddGroupHeader(__builder, 31, MySettings.PercentageCount, "Percentage");
                        break;
                    case "OutboundAttempts":
                        __builder.AddMarkupContent(34, "<th rowspan=\"2\" style=\"padding-bottom: 25px;word-break: break-word;line-height: 1.1;\">Outbound <br> Attempts</th>");
                        break;
                    case "MissedCalls":
                        __builder.AddMarkupContent(35, "<th rowspan=\"2\" style=\"padding-bottom: 25px;\">Missed Calls</th>");
                        break;
                    case "PhoneStatus":
                        __builder.AddMarkupContent(36, "<th rowspan=\"2\" style=\"padding-bottom: 25px;\">Phone Status</th>");
                        break;
                    case "TotalCalls":
                        AddGroupHeader(__builder, 37, MySettings.TotalCallsCount, "Total Calls");
                        break;
                    case "Presence":
                        AddGroupHeader(__builder, 40, MySettings.PresenceCount, "Presence");
                        break;
                    case "IdleTime":
                        AddGroupHeader(__builder, 43, MySettings.IdleCount, "Idle Time");
                        break;
                }
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(46, "\r\n                ");

            // In the second header row, for each group in column order, every sub key that starts
            // with the group key and a space adds its header, in VisibleItemsSub order. The space
            // stops a group from claiming keys of another group whose name merely begins the same
            // way: Presence matches Presence Status but not PresenceX Status. Single-value columns
            // have no sub keys, so they add nothing here.
            __builder.OpenElement(47, "tr");
            foreach (var column in MySettings.VisibleColumns)
            {
                foreach (var sub in MySettings.VisibleSubColumns)
                {
                    if (sub.StartsWith(column + " ", StringComparison.Ordinal))
                        AddSubHeader(__builder, sub);
                }
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(73, "\r\n            ");

            __builder.OpenElement(74, "tbody");
            __builder.AddAttribute(75, "style", "color: black;");
            // Adds one row per loaded agent in query order. Each visible column adds its cell or
            // cells in the same order as the header, which keeps the columns aligned.
            foreach (var agent in objAgent)
            {
                __builder.OpenElement(76, "tr");
                foreach (var column in MySettings.VisibleColumns)
                {
                    switch (column)
                    {
                        case "Photo":
                            // An empty cell holds the place of the Photo column.
                            __builder.AddMarkupContent(77, "<td></td>");
                            break;
                        case "Extension":
                            AddCell(__builder, 78, agent.Extension);
                            break;
                        case "AgentName":
                            AddCell(__builder, 80, agent.AgentName);
                            break;
                        case "OutboundAttempts":
                            AddCell(__builder, 120, agent.OutboundCallAttempts);
                            break;
                        case "MissedCalls":
                            AddCell(__builder, 122, agent.MissedCalls);
                            break;
                        case "PhoneStatus":
                            // Phone status is green only for the exact text Available. Every other
                            // value, including an empty one, is red.
                            if (agent.PhoneStatus == "Available")
                            {
                                __builder.OpenElement(124, "td");
                                __builder.AddAttribute(125, "style", "background-color:green;");
                                __builder.AddContent(126, agent.PhoneStatus);
                                __builder.CloseElement();
                            }
                            else
                            {
                                __builder.OpenElement(127, "td");
                                __builder.AddAttribute(128, "style", "background-color: Red;");
                                __builder.AddContent(129, agent.PhoneStatus);
                                __builder.CloseElement();
                            }
                            break;
                        // Grouped columns fall through to their sub keys with the same prefix
                        // match as the second header row, adding one cell per matching key.
                        default:
                            foreach (var sub in MySettings.VisibleSubColumns)
                            {
                                if (sub.StartsWith(column + " ", StringComparison.Ordinal))
                                    AddAgentSubCell(__builder, agent, sub);
                            }
                            break;
                    }
                }
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(158, "\r\n            ");

            // In the footer row, counts get bold totals from the fields filled by GetAllAgentData,
            // and columns without a total get empty cells. AverageLength, TalkTime, Percentage,
            // Presence and IdleTime emit a fixed 2, 3, 2, 2 and 2 empty cells. Those numbers equal
            // the full set of sub keys handled for each group, so the footer lines up when all of
            // them are visible.
            __builder.OpenElement(159, "tfoot");
            __builder.OpenElement(160, "tr");
            foreach (var column in MySettings.VisibleColumns)
            {
                switch (column)
                {
                    case "Photo":
                        __builder.AddMarkupContent(161, "<td></td>");
                        break;
                    case "Extension":
                        __builder.AddMarkupContent(162, "<td></td>");
                        break;
                    case "AgentName":
                        __builder.AddMarkupContent(163, "<td></td>");
                        break;
                    case "AverageLength":
                        __builder.AddMarkupContent(200, "<td></td>\r\n                                <td></td>");
                        break;
                    case "TalkTime":
                        __builder.AddMarkupContent(201, "<td></td>\r\n                                <td></td>\r\n                                <td></td>");
                        break;
                    case "Percentage":
                        __builder.AddMarkupContent(202, "<td></td>\r\n                                <td></td>");
                        break;
                    case "OutboundAttempts":
                        AddTotalCell(__builder, 203, OutboundCallAttempts);
                        break;
                    case "MissedCalls":
                        AddTotalCell(__builder, 206, MissedCalls);
                        break;
                    case "PhoneStatus":
                        __builder.AddMarkupContent(209, "<td></td>");
                        break;
                    case "Presence":
                        __builder.AddMarkupContent(216, "<td></td>\r\n                                <td></td>");
                        break;
                    case "IdleTime":
                        __builder.AddMarkupContent(217, "<td></td>\r\n                                <td></td>");
                        break;
                    // The remaining groups fall through here: outbound calls, outbound quota,
                    // inbound calls, inbound quota and total calls. Each gets one total cell per
                    // visible sub key.
                    default:
                        foreach (var sub in MySettings.VisibleSubColumns)
                        {
                            if (sub.StartsWith(column + " ", StringComparison.Ordinal))
                                AddTotalSubCell(__builder, sub);
                        }
                        break;
                }
            }
            // Closes, in order, the footer row, tfoot, table, div, body and html opened at the
            // top.
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(218, "\r\n");
            // The inline stylesheet is sent with every render. Among other rules, it stripes even
            // rows, centres body cells and colours the header cells.
            __builder.AddMarkupContent(219, "<style type=\"text/css\">\r\n    .top-row {\r\n        height: 3.5rem;\r\n    }\r\n\r\n    tfoot {\r\n        color: black;\r\n       /* font-size: 17px;*/\r\n    }\r\n\r\n    .main {\r\n        overflow: hidden;\r\n    }\r\n\r\n    th {\r\n        white-space: nowrap;\r\n        text-align: center;\r\n    }\r\n\r\n    th, td {\r\n        text-align: left;\r\n        padding: 8px;\r\n        white-space: nowrap;\r\n    }\r\n\r\n    table {\r\n        border-collapse: collapse;\r\n        border-spacing: 0;\r\n        width: 100%;\r\n        border: 1px solid #ddd;\r\n    }\r\n\r\n    tr:nth-child(even) {\r\n        background-color: #E5E7E9;\r\n    }\r\n\r\n    .table thead th {\r\n        border-left: 1px solid #dee2e6;\r\n        background: #0078d4;\r\n        color: white;\r\n       /* font-size: 14px;*/\r\n        font-weight: normal;\r\n        font-family: 'Source Sans Pro', 'Helvetica Neue', Helvetica, Arial, sans-serif !important;\r\n    }\r\n\r\n    .table td {\r\n        text-align: center;\r\n        padding: 0;\r\n        border-left: 1px solid #dee2e6;\r\n    }\r\n\r\n    .pl-4, .px-4 {\r\n        padding-left: 0.5rem !important;\r\n    }\r\n\r\n    html, body {\r\n        font-family: 'Source Sans Pro', 'Helvetica Neue', Helvetica, Arial, sans-serif !important;\r\n        font-size: 14px;\r\n        font-weight: 300;\r\n        color: rgb(88, 102, 110);\r\n        background-color: #F0F3F4;\r\n    }\r\n\r\n    ul ul a {\r\n        font-size: 0.9em !important;\r\n        padding-left: 30px !important;\r\n        background: #6d7fcc;\r\n    }\r\n\r\n    ul.CTAs {\r\n        padding: 20px;\r\n    }\r\n\r\n        ul.CTAs a {\r\n            text-align: center;\r\n            font-size: 0.9em !important;\r\n            display: block;\r\n            border-radius: 5px;\r\n            margin-bottom: 5px;\r\n        }\r\n\r\n    a.download {\r\n        background: #fff;\r\n        color: #7386D5;\r\n    }\r\n\r\n    a.article,\r\n    a.article:hover {\r\n        background: #6d7fcc !important;\r\n        color: #fff !important;\r\n    }\r\n\r\n    /* ---------------------------------------------------\r\n                CONTENT STYLE\r\n            ----------------------------------------------------- */\r\n\r\n    #content {\r\n        width: 100%;\r\n        padding: 20px;\r\n        min-height: 100vh;\r\n        transition: all 0.3s;\r\n    }\r\n\r\n    /* ---------------------------------------------------\r\n                MEDIAQUERIES\r\n            ----------------------------------------------------- */\r\n\r\n\r\n    .col-sm-3 {\r\n        max-width: 100% !important;\r\n    }\r\n\r\n    .table thead th {\r\n        border-left: 1px solid #dee2e6;\r\n        border-bottom: 1px solid #dee2e6 !important;\r\n        text-align: center;\r\n    }\r\n    /*.dataLeftAlign {\r\n        text-align: left !important;\r\n    }*/\r\n</style>");
        }

        /// <summary>
        /// Writes one th with a colspan and a text, using sequence to sequence+2. The colspan is
        /// whatever object the settings count holds, rendered as the attribute value.
        /// </summary>
        private static void AddGroupHeader(RenderTreeBuilder __builder, int sequence, object colspan, string text)
        {
            __builder.OpenElement(sequence, "th");
            __builder.AddAttribute(sequence + 1, "colspan", colspan);
            __builder.AddContent(sequence + 2, text);
            __builder.CloseElement();
        }

        /// <summary>
        /// Maps one sub key to its header cell; unknown keys add nothing. The TalkTime keys end in
        /// Day, Week and Month but are labelled Inbound, Outbound and Total, which matches the
        /// values AddAgentSubCell puts under them. IdleTime To is the Today column.
        /// </summary>
        private static void AddSubHeader(RenderTreeBuilder __builder, string sub)
        {
            switch (sub)
            {
                case "OutboundCalls Day": __builder.AddMarkupContent(48, "<th>Day</th>"); break;
                case "OutboundCalls Week": __builder.AddMarkupContent(49, "<th>Week</th>"); break;
                case "OutboundCalls Month": __builder.AddMarkupContent(50, "<th>Month</th>"); break;
                case "OutboundQuota Day": __builder.AddMarkupContent(51, "<th>Day</th>"); break;
                case "OutboundQuota Week": __builder.AddMarkupContent(52, "<th>Week</th>"); break;
                case "OutboundQuota Month": __builder.AddMarkupContent(53, "<th>Month</th>"); break;
                case "InboundCalls Day": __builder.AddMarkupContent(54, "<th>Day</th>"); break;
                case "InboundCalls Week": __builder.AddMarkupContent(55, "<th>Week</th>"); break;
                case "InboundCalls Month": __builder.AddMarkupContent(56, "<th>Month</th>"); break;
                case "InboundQuota Day": __builder.AddMarkupContent(57, "<th>Day</th>"); break;
                case "InboundQuota Week": __builder.AddMarkupContent(58, "<th>Week</th>"); break;
                case "InboundQuota Month": __builder.AddMarkupContent(59, "<th>Month</th>"); break;
                case "AverageLength Inbound": __builder.AddMarkupContent(60, "<th>Inbound</th>"); break;
                case "AverageLength Outbound": __builder.AddMarkupContent(61, "<th>Outbound</th>"); break;
                case "TalkTime Day": __builder.AddMarkupContent(62, "<th>Inbound</th>"); break;
                case "TalkTime Week": __builder.AddMarkupContent(63, "<th>Outbound</th>"); break;
                case "TalkTime Month": __builder.AddMarkupContent(64, "<th>Total</th>"); break;
                case "Percentage Inbound": __builder.AddMarkupContent(65, "<th>Inbound</th>"); break;
                case "Percentage Outbound": __builder.AddMarkupContent(66, "<th>Outbound</th>"); break;
                case "TotalCalls Inbound": __builder.AddMarkupContent(67, "<th>Inbound</th>"); break;
                case "TotalCalls Outbound": __builder.AddMarkupContent(68, "<th>Outbound</th>"); break;
                case "Presence Status": __builder.AddMarkupContent(69, "<th>Status</th>"); break;
                case "Presence Time": __builder.AddMarkupContent(70, "<th>Time</th>"); break;
                case "IdleTime To": __builder.AddMarkupContent(71, "<th>Today</th>"); break;
                case "IdleTime Current": __builder.AddMarkupContent(72, "<th>Current</th>"); break;
            }
        }

        /// <summary>
        /// Writes a plain td holding text, using sequence and sequence+1, so callers space their
        /// bases by two. AddContent renders the string as text, so markup inside a value is
        /// escaped.
        /// </summary>
        private static void AddCell(RenderTreeBuilder __builder, int sequence, string value)
        {
            __builder.OpenElement(sequence, "td");
            __builder.AddContent(sequence + 1, value);
            __builder.CloseElement();
        }

        /// <summary>
        /// Writes a cell with an id and a seconds value, using sequence to sequence+3, so callers
        /// space their bases by four (146, 150, 154). The id gives the element a per-agent name in
        /// the page.
        /// </summary>
        private static void AddTimerCell(RenderTreeBuilder __builder, int sequence, string id, decimal value)
        {
            __builder.OpenElement(sequence, "td");
            __builder.AddAttribute(sequence + 1, "id", id);
            __builder.AddAttribute(sequence + 2, "style", "white-space: nowrap;");
            __builder.AddContent(sequence + 3, (object)value);
            __builder.CloseElement();
        }

        /// <summary>
        /// Writes a bold total in its own cell, using sequence to sequence+2, so callers space
        /// their bases by three (164, 167, 170 and so on). A sum of whole counts such as 17 renders
        /// as 17, since the double has no fraction.
        /// </summary>
        private static void AddTotalCell(RenderTreeBuilder __builder, int sequence, double value)
        {
            __builder.OpenElement(sequence, "td");
            __builder.OpenElement(sequence + 1, "b");
            __builder.AddContent(sequence + 2, (object)value);
            __builder.CloseElement();
            __builder.CloseElement();
        }

        /// <summary>
        /// Picks the field for one sub key and renders it through the matching helper; unknown keys
        /// add nothing. Each key has its own base sequence, so cells of different keys never share
        /// a number.
        /// </summary>
        private static void AddAgentSubCell(RenderTreeBuilder __builder, AgentData agent, string sub)
        {
            switch (sub)
            {
                case "OutboundCalls Day": AddCell(__builder, 82, agent.OutboundCallsDay); break;
                case "OutboundCalls Week": AddCell(__builder, 84, agent.OutboundCallsWeek); break;
                case "OutboundCalls Month": AddCell(__builder, 86, agent.OutboundCallsMonth); break;
                case "OutboundQuota Day": AddCell(__builder, 88, agent.QuotaDay); break;
                case "OutboundQuota Week": AddCell(__builder, 90, agent.QuotaWeek); break;
                case "OutboundQuota Month": AddCell(__builder, 92, agent.QuotaMonth); break;
                case "InboundCalls Day": AddCell(__builder, 94, agent.InboundCallsDay); break;
                case "InboundCalls Week": AddCell(__builder, 96, agent.InboundCallsWeek); break;
                case "InboundCalls Month": AddCell(__builder, 98, agent.InboundCallsMonth); break;
                case "InboundQuota Day": AddCell(__builder, 100, agent.InBoundDayQuota); break;
                case "InboundQuota Week": AddCell(__builder, 102, agent.InBoundWeekQuota); break;
                case "InboundQuota Month": AddCell(__builder, 104, agent.InBoundMonthQuota); break;
                case "AverageLength Inbound": AddCell(__builder, 106, agent.InboundCallsAverageLength); break;
                case "AverageLength Outbound": AddCell(__builder, 108, agent.OutboundCallsAverageLength); break;
                case "TalkTime Day": AddCell(__builder, 110, agent.TalkTimeInbound); break;
                case "TalkTime Week": AddCell(__builder, 112, agent.TalkTimeOutbound); break;
                case "TalkTime Month": AddCell(__builder, 114, agent.TalkTimeTotal); break;
                case "Percentage Inbound": AddCell(__builder, 116, agent.InboundPercentage); break;
                case "Percentage Outbound": AddCell(__builder, 118, agent.OutboundPercentage); break;
                case "TotalCalls Inbound": AddCell(__builder, 130, agent.TotalCallsInbound); break;
                case "TotalCalls Outbound": AddCell(__builder, 132, agent.TotalCallsOutbound); break;
                case "Presence Status": AddPresenceStatusCell(__builder, agent); break;
                case "Presence Time": AddTimerCell(__builder, 146, agent.IdPrescence, agent.PresenceTime); break;
                case "IdleTime To": AddTimerCell(__builder, 150, agent.IdToday, agent.idleTimetoday); break;
                case "IdleTime Current": AddTimerCell(__builder, 154, agent.IdCurrent, agent.idleTimeCurrent); break;
            }
        }

        /// <summary>
        /// Colours the presence cell by exact status text: Available is green, Away orange, Do Not
        /// Disturb dark red, Lunch lawn green and Business Trip red. Out of office, Lunch and
        /// Business Trip are written as fixed markup rather than from the status value. A status
        /// matching no case adds no cell, so the later cells of that row shift left by one.
        /// </summary>
        private static void AddPresenceStatusCell(RenderTreeBuilder __builder, AgentData agent)
        {
            switch (agent.PresenceStatus)
            {
                case "Available":
                    __builder.OpenElement(134, "td");
                    __builder.AddAttribute(135, "style", "background-color: green; white-space: nowrap;");
                    __builder.AddContent(136, agent.PresenceStatus);
                    __builder.CloseElement();
                    break;
                case "Away":
                    __builder.OpenElement(137, "td");
                    __builder.AddAttribute(138, "style", "background-color: orange;white-space: nowrap;");
                    __builder.AddContent(139, agent.PresenceStatus);
                    __builder.CloseElement();
                    break;
                case "Do Not Disturb":
                    __builder.OpenElement(140, "td");
                    __builder.AddAttribute(141, "style", "background-color: darkred;white-space: nowrap;");
                    __builder.AddContent(142, agent.PresenceStatus);
                    __builder.CloseElement();
                    break;
                case "Out of office":
                    __builder.AddMarkupContent(143, "<td style=\"background-color: darkred;white-space: nowrap;\">Do Not Disturb</td>");
                    break;
                case "Lunch":
                    __builder.AddMarkupContent(144, "<td style=\"background-color: lawngreen;white-space: nowrap;\">Lunch</td>");
                    break;
                case "Business Trip":
                    __builder.AddMarkupContent(145, "<td style=\"background-color: red;white-space: nowrap;\">Business Trip</td>");
                    break;
            }
        }

        /// <summary>
        /// Footer counterpart of AddAgentSubCell, covering only the summed groups. Sub keys of
        /// AverageLength, TalkTime, Percentage, Presence and IdleTime never reach it, because
        /// BuildRenderTree writes fixed empty cells for those groups.
        /// </summary>
        private void AddTotalSubCell(RenderTreeBuilder __builder, string sub)
        {
            switch (sub)
            {
                case "OutboundCalls Day": AddTotalCell(__builder, 164, OutboundCallsDay); break;
                case "OutboundCalls Week": AddTotalCell(__builder, 167, OutboundCallsWeek); break;
                case "OutboundCalls Month": AddTotalCell(__builder, 170, OutboundCallsMonth); break;
                case "OutboundQuota Day": AddTotalCell(__builder, 173, QuotaDay); break;
                case "OutboundQuota Week": AddTotalCell(__builder, 176, QuotaWeek); break;
                case "OutboundQuota Month": AddTotalCell(__builder, 179, QuotaMonth); break;
                case "InboundCalls Day": AddTotalCell(__builder, 182, InboundCallsDay); break;
                case "InboundCalls Week": AddTotalCell(__builder, 185, InboundCallsWeek); break;
                case "InboundCalls Month": AddTotalCell(__builder, 188, InboundCallsMonth); break;
                case "InboundQuota Day": AddTotalCell(__builder, 191, InBoundDayQuota); break;
                case "InboundQuota Week": AddTotalCell(__builder, 194, InBoundWeekQuota); break;
                case "InboundQuota Month": AddTotalCell(__builder, 197, InBoundMonthQuota); break;
                case "TotalCalls Inbound": AddTotalCell(__builder, 210, TotalCallsInbound); break;
                case "TotalCalls Outbound": AddTotalCell(__builder, 213, TotalCallsOutbound); break;
            }
        }

        /// <summary>
        /// Read from settings when the page object is created, and again in OnInitializedAsync. If
        /// the setting cannot be converted to an integer, the conversion throws here, before any
        /// page code runs.
        /// </summary>
        private int FontSize = Convert.ToInt32(MySettings.FontSize);
        /// <summary>
        /// Hides the first slider button, shows the second, then calls the page script
        /// ToggelSliderA. Any interop failure is swallowed, and the style strings stay changed.
        /// </summary>
        public async Task IconSliderbar()
        {
            try
            {
                btnAction = "display:none;";
                btnActionSlider = "display:block;";
                await JsRuntime.InvokeAsync<string>("ToggelSliderA");
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Reverse of IconSliderbar: it shows the first button, hides the second, and calls
        /// ToggelSlider, swallowing failures the same way.
        /// </summary>
        public async Task Sliderbar()
        {
            try
            {
                btnAction = "display:block;";
                btnActionSlider = "display:none;";
                await JsRuntime.InvokeAsync<string>("ToggelSlider");
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// After every render, sends the current rows to the script. Only the first render also
        /// starts the server timer. Since each timer refresh re-renders, the rows reach the script
        /// once per refresh. Errors are swallowed, so a failing script call does not stop the
        /// refresh loop.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                if (firstRender)
                {
                    await RunTimer();
                    InitTimer();
                }
                else
                {
                    await RunTimer();
                }
                await base.OnAfterRenderAsync(firstRender);
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Passes the whole row list to the page script function InitTimer; JS interop serializes
        /// it to JSON on the way. Any interop exception is caught and dropped here.
        /// </summary>
        private async Task RunTimer()
        {
            try
            {
                await JsRuntime.InvokeVoidAsync("InitTimer", objAgent);
            }
            catch (Exception exx)
            {
            }
        }
        /// <summary>
        /// One agent's row as shown. Counts, quotas, lengths and percentages are kept as the text
        /// read from the database, while the three seconds values are decimals computed at load
        /// time. The Id properties hold the element ids of that agent's timer cells.
        /// </summary>
        public class AgentData
        {
            public string EId { get; set; }
            public string Extension { get; set; }
            public string AgentName { get; set; }
            public string PicturePath { get; set; }
            public string OutboundCallsDay { get; set; }
            public string OutboundCallsWeek { get; set; }
            public string OutboundCallsMonth { get; set; }
            public string QuotaDay { get; set; }
            public string QuotaWeek { get; set; }
            public string QuotaMonth { get; set; }
            public string OutboundCallAttempts { get; set; }
            public string MissedCalls { get; set; }
            public string InboundCallsAverageLength { get; set; }
            public string OutboundCallsAverageLength { get; set; }
            public string InboundCallsDay { get; set; }
            public string InboundCallsWeek { get; set; }
            public string InboundCallsMonth { get; set; }
            public string InBoundDayQuota { get; set; }
            public string InBoundMonthQuota { get; set; }
            public string InBoundWeekQuota { get; set; }
            public string TalkTimeInbound { get; set; }
            public string TalkTimeOutbound { get; set; }
            public string TalkTimeTotal { get; set; }
            public string TotalCallsInbound { get; set; }
            public string TotalCallsOutbound { get; set; }
            /// <summary>
            /// Seconds idle: today's value as stored, and the current value measured from the last
            /// call's end.
            /// </summary>
            public decimal idleTimetoday { get; set; }
            public decimal idleTimeCurrent { get; set; }
            public string InboundPercentage { get; set; }
            public string OutboundPercentage { get; set; }
            public string PhoneStatus { get; set; }
            public string PresenceStatus { get; set; }
            /// <summary>
            /// Seconds since the agent's presence last changed, measured at load time.
            /// </summary>
            public decimal PresenceTime { get; set; }
            public string IdPrescence { get; set; }
            public string IdCurrent { get; set; }
            public string IdToday { get; set; }
        }
    }
}
