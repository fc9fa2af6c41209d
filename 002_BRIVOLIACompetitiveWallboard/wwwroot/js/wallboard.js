/*
 * wallboard.js - browser-side helpers for the BRIVOLIA Competitive Wallboard.
 *
 * Every function here is called from C# through IJSRuntime (InvokeAsync / InvokeVoidAsync),
 * so each one is a global on window. The names match the C# call sites exactly (including
 * their spelling, e.g. "ToggelSlider"). Plain DOM code only: no jQuery, no plugins.
 *
 *   Login (Index.razor, Default.razor.cs)  ReadCookie.ReadCookie, WriteCookie.WriteCookie, Colorchange
 *   Wallboard (Wallboard.razor.cs)          InitTimer, ToggelSlider
 *   Old pages (unreachable variants)       ToggelSliderA (AgentGrid), RefreshQueuesPage (Queuesold),
 *                                          dropdownElementContainerInit (Settingsold),
 *                                          DisabledStyles, checkStatus (AgentStatus),
 *                                          Initdates, initializeSelect2, GetDateRanges, SaveFile
 *                                          (AgentStatusReport, CallLogReport)
 *   SiteSettings calls the built-in location.reload; nothing is defined for it here.
 *
 * Include after _framework/blazor.server.js:  <script src="js/wallboard.js"></script>
 */
(function () {
    "use strict";

    /* ------------------------------------------------------------------ cookies (login page) */

    // ReadCookie.ReadCookie(name) -> the cookie's value, or "" when there is none.
    // Values are written URI-encoded (see WriteCookie), so decode them; fall back to the raw text
    // for a cookie written by something else that is not valid URI encoding.
    window.ReadCookie = {
        ReadCookie: function (name) {
            var parts = document.cookie ? document.cookie.split(";") : [];
            for (var i = 0; i < parts.length; i++) {
                var part = parts[i].replace(/^\s+/, "");
                var eq = part.indexOf("=");
                var key = eq < 0 ? part : part.substring(0, eq);
                if (key === name) {
                    var raw = eq < 0 ? "" : part.substring(eq + 1);
                    try { return decodeURIComponent(raw); } catch (e) { return raw; }
                }
            }
            return "";
        }
    };

    // WriteCookie.WriteCookie(name, value, days): days > 0 keeps the cookie that many days,
    // days <= 0 deletes it (the login page passes -1 when "Remember me" is off).
    // The value may hold Base64 characters (+ / =) or be a bool, so it is stringified and encoded.
    window.WriteCookie = {
        WriteCookie: function (name, value, days) {
            var text = value === null || value === undefined ? "" : String(value);
            var expires = new Date();
            expires.setTime(expires.getTime() + (Number(days) || 0) * 24 * 60 * 60 * 1000);
            var cookie = name + "=" + encodeURIComponent(text) +
                "; expires=" + expires.toUTCString() + "; path=/; SameSite=Lax";
            if (location.protocol === "https:") { cookie += "; Secure"; }
            document.cookie = cookie;
            return true;
        }
    };

    /* ------------------------------------------------------------------ login page colours */

    // Colorchange(): the login page (Index.razor) paints its version pills with inline
    // "background:<colour>", but the C# sometimes uses names that are not CSS colours
    // ("Green:Defalt" before the version check, "ErrorDarken" when an update is available).
    // The browser drops those, leaving a white label with white text. This maps them to
    // real colours on label.updates / label.popup, now and whenever Blazor re-renders them.
    // Colours are in rgb() form because that is how el.style reads them back (see fixPill).
    var RED = "rgb(198, 40, 40)", GREEN = "rgb(0, 128, 0)";
    var pillColours = { errordarken: RED, "green:defalt": GREEN };

    function isCssColour(token) {
        if (window.CSS && CSS.supports) { return CSS.supports("color", token); }
        var probe = document.createElement("span").style;
        probe.color = token;
        return probe.color !== "";
    }

    function fixPill(el) {
        var m = /background\s*:\s*([^;]+)/i.exec(el.getAttribute("style") || "");
        if (!m) { return; }
        var token = m[1].trim();
        if (isCssColour(token)) { return; }
        var colour = pillColours[token.toLowerCase()] || (/err|red/i.test(token) ? RED : GREEN);
        if (el.style.backgroundColor !== colour) { el.style.backgroundColor = colour; }
    }

    function fixAllPills() {
        var pills = document.querySelectorAll("label.updates, label.popup");
        for (var i = 0; i < pills.length; i++) { fixPill(pills[i]); }
    }

    var pillObserver = null;
    window.Colorchange = function () {
        fixAllPills();
        if (!pillObserver && window.MutationObserver) {
            var pending = false;
            pillObserver = new MutationObserver(function () {
                // The pills only exist on the login page: stop watching once it has gone.
                if (!document.querySelector("label.updates")) {
                    pillObserver.disconnect();
                    pillObserver = null;
                    return;
                }
                if (pending) { return; }
                pending = true;
                requestAnimationFrame(function () { pending = false; fixAllPills(); });
            });
            pillObserver.observe(document.body, {
                subtree: true, childList: true, attributes: true, attributeFilter: ["style"]
            });
        }
    };

    /* ------------------------------------------------------------------ wallboard clocks */

    // InitTimer(agents): the wallboard table has, per agent, three duration cells whose ids
    // come from the row data (Extension + suffix):
    //   <td id="{ext}IdPrescence">  PresenceTime     - seconds since the presence last changed
    //   <td id="{ext}IdToday">      idleTimetoday    - idle seconds in today's shift (Shifts mode)
    //   <td id="{ext}IdCurrent">    idleTimeCurrent  - seconds since the agent's last call ended
    // Blazor renders the raw seconds (a decimal such as 125.83). This shows them as HH:MM:SS and
    // adds one second per second. The C# calls InitTimer after every render with the current list
    // (List<WallboardAgentSummary>, serialised camelCase; PascalCase is accepted too).
    //  - A list equal to the previous one is a re-render without new data: clocks keep running.
    //  - A list that differs is fresh data: every clock restarts from the new values.
    //  - A value of 0 or less means "not available" (no change time, no last call, not in
    //    Shifts mode) and is shown as 00:00:00 without ticking.
    //  - null (nothing loaded yet) is ignored.
    // Only the text node's content is changed, so Blazor can still update the cell later.
    var clocks = {};          // element id -> { seconds: number, since: ms timestamp }
    var lastPayload = null;   // JSON of the last list, to recognise re-renders of the same data
    var clockTimer = null;

    function field(obj, camel) {
        if (obj[camel] !== undefined) { return obj[camel]; }
        var pascal = camel.charAt(0).toUpperCase() + camel.slice(1);
        return obj[pascal];
    }

    function formatDuration(totalSeconds) {
        var s = Math.max(0, Math.floor(totalSeconds));
        var h = Math.floor(s / 3600), m = Math.floor((s % 3600) / 60), sec = s % 60;
        return (h < 10 ? "0" : "") + h + ":" + (m < 10 ? "0" : "") + m + ":" + (sec < 10 ? "0" : "") + sec;
    }

    function setCellText(el, text) {
        var node = el.firstChild;
        if (node && node.nodeType === 3 && !node.nextSibling) {
            if (node.nodeValue !== text) { node.nodeValue = text; }
        } else if (el.textContent !== text) {
            el.textContent = text;
        }
    }

    function paintClocks() {
        var now = Date.now();
        for (var id in clocks) {
            if (!Object.prototype.hasOwnProperty.call(clocks, id)) { continue; }
            var el = document.getElementById(id);
            if (!el) { continue; }
            var c = clocks[id];
            var value = c.seconds > 0 ? c.seconds + (now - c.since) / 1000 : 0;
            setCellText(el, formatDuration(value));
        }
    }

    window.InitTimer = function (agents) {
        if (agents === null || agents === undefined) { return; }
        var list = Array.isArray(agents) ? agents : [];
        var cells = [];
        for (var i = 0; i < list.length; i++) {
            var a = list[i] || {};
            cells.push([field(a, "idPrescence"), Number(field(a, "presenceTime")) || 0]);
            cells.push([field(a, "idToday"), Number(field(a, "idleTimetoday")) || 0]);
            cells.push([field(a, "idCurrent"), Number(field(a, "idleTimeCurrent")) || 0]);
        }
        var payload = JSON.stringify(cells);
        if (payload !== lastPayload) {
            lastPayload = payload;
            var now = Date.now();
            clocks = {};
            for (var j = 0; j < cells.length; j++) {
                if (cells[j][0]) { clocks[cells[j][0]] = { seconds: cells[j][1], since: now }; }
            }
        }
        paintClocks();
        if (!clockTimer) { clockTimer = setInterval(paintClocks, 1000); }
    };

    /* ------------------------------------------------------------------ side panel toggles */

    // ToggelSlider() / ToggelSliderA(): Wallboard.Sliderbar and AgentGrid.IconSliderbar call these
    // to open the full side panel / collapse it to icons. No current layout has a side panel, so
    // they only switch a class on <body> ("wb-panel-collapsed") that site.css can act on.
    window.ToggelSlider = function () {
        document.body.classList.remove("wb-panel-collapsed");
        return "expanded";
    };
    window.ToggelSliderA = function () {
        document.body.classList.add("wb-panel-collapsed");
        return "collapsed";
    };

    /* ------------------------------------------------------------------ old queues page */

    // RefreshQueuesPage(): Queuesold reloads the queue list from the PBX, then asks for a full reload.
    window.RefreshQueuesPage = function () {
        location.reload();
    };

    /* ------------------------------------------------------------------ old settings page */

    // dropdownElementContainerInit() -> true. Settingsold renders a Bootstrap-4 style drop-down:
    //   div.dropdown > div#dropdownMenuButton[data-toggle=dropdown] (read-only text box + button)
    //                > div.dropdown-menu (a multi-select list box of departments)
    // Clicking the toggle opens/closes the menu; clicks inside the menu keep it open (so several
    // items can be ticked); a click elsewhere closes it. On close, the read-only text box shows
    // the ticked items (list items marked aria-selected="true"), comma separated.
    var dropdownReady = false;

    function dropdownSummary(dropdown) {
        var menu = dropdown.querySelector(".dropdown-menu");
        var box = dropdown.querySelector("[data-toggle='dropdown'] input");
        if (!menu || !box) { return; }
        var picked = menu.querySelectorAll("[aria-selected='true']");
        var names = [];
        for (var i = 0; i < picked.length; i++) { names.push(picked[i].textContent.trim()); }
        box.value = names.join(", ");
    }

    function closeDropdowns(except) {
        var open = document.querySelectorAll(".dropdown-menu.show");
        for (var i = 0; i < open.length; i++) {
            if (open[i] === except) { continue; }
            open[i].classList.remove("show");
            var parent = open[i].parentNode;
            if (!parent) { continue; }
            var toggle = parent.querySelector("[data-toggle='dropdown']");
            if (toggle) { toggle.setAttribute("aria-expanded", "false"); }
            dropdownSummary(parent);
        }
    }

    window.dropdownElementContainerInit = function () {
        if (!dropdownReady) {
            dropdownReady = true;
            document.addEventListener("click", function (e) {
                var target = e.target && e.target.closest ? e.target : null;
                if (!target) { return; }
                var toggle = target.closest("[data-toggle='dropdown']");
                if (toggle) {
                    var menu = toggle.parentNode.querySelector(".dropdown-menu");
                    if (!menu) { return; }
                    var opening = !menu.classList.contains("show");
                    closeDropdowns(menu);
                    menu.classList.toggle("show", opening);
                    toggle.setAttribute("aria-expanded", opening ? "true" : "false");
                    if (!opening) { dropdownSummary(toggle.parentNode); }
                    return;
                }
                if (target.closest(".dropdown-menu")) { return; }
                closeDropdowns(null);
            });
        }
        var dropdowns = document.querySelectorAll(".dropdown");
        for (var i = 0; i < dropdowns.length; i++) { dropdownSummary(dropdowns[i]); }
        return true;
    };

    /* ------------------------------------------------------------------ old agent editor */

    // DisabledStyles(value): AgentStatus's "Allow Override of Agent Name" check box passes its
    // state ("True"/"False"). The agent-name inputs (input.AllowOverride) are rendered disabled;
    // this enables them while the box is ticked, also for rows rendered later (new department).
    var allowOverride = false;
    var overrideObserver = null;

    function applyOverride() {
        var inputs = document.querySelectorAll("input.AllowOverride");
        for (var i = 0; i < inputs.length; i++) {
            if (inputs[i].disabled === allowOverride) { inputs[i].disabled = !allowOverride; }
        }
    }

    window.DisabledStyles = function (value) {
        allowOverride = /^(true|on|1|checked)$/i.test(String(value));
        applyOverride();
        if (!overrideObserver && window.MutationObserver) {
            overrideObserver = new MutationObserver(applyOverride);
            overrideObserver.observe(document.body, { subtree: true, childList: true });
        }
    };

    // checkStatus(): AgentStatus calls this when "Add/Update Agents from BRIVOLIA" has finished.
    // That check box (#chkAgent) is a one-shot action, so it is unticked again.
    window.checkStatus = function () {
        var box = document.getElementById("chkAgent");
        if (box) { box.checked = false; }
    };

    /* ------------------------------------------------------------------ old report pages */

    // Initdates(start, end[, culture]): fills the report range inputs #dtstart / #dtEnd.
    // The old pages used a date-range picker plug-in; the markup already has native
    // <input type="datetime-local">, which is used as is. start/end arrive as
    // "yyyy-MM-ddTHH:mm:ss"; other date strings are converted. culture only sets the
    // inputs' lang attribute (the browser decides how a native date input is displayed).
    function toLocalInputValue(text) {
        if (!text) { return ""; }
        var s = String(text);
        if (/^\d{4}-\d{2}-\d{2}T\d{2}:\d{2}(:\d{2})?/.test(s)) { return s.substring(0, 19); }
        var d = new Date(s);
        if (isNaN(d.getTime())) { return ""; }
        function two(n) { return (n < 10 ? "0" : "") + n; }
        return d.getFullYear() + "-" + two(d.getMonth() + 1) + "-" + two(d.getDate()) +
            "T" + two(d.getHours()) + ":" + two(d.getMinutes()) + ":" + two(d.getSeconds());
    }

    window.Initdates = function (start, end, culture) {
        var pairs = [["dtstart", start], ["dtEnd", end]];
        for (var i = 0; i < pairs.length; i++) {
            var input = document.getElementById(pairs[i][0]);
            if (!input) { continue; }
            input.step = "1";
            input.value = toLocalInputValue(pairs[i][1]);
            if (culture) { input.lang = culture; }
        }
    };

    // initializeSelect2(): the old pages turned their <select>s (#extension, #timezone, #culture)
    // into select2 search boxes. Native <select> elements are kept instead (they already support
    // type-to-find and fire the change events Blazor listens to), so there is nothing to set up.
    window.initializeSelect2 = function () { };

    // GetDateRanges(): sends the range chosen in #dtstart / #dtEnd to the server
    // (POST api/GetDateRanges, form field userData = JSON [{ "start": ..., "end": ... }],
    // read by SiteSettingsController.GetDateRanges). Returns the request's promise, so the
    // C# await completes only after the server has stored the range.
    window.GetDateRanges = function () {
        var start = document.getElementById("dtstart");
        var end = document.getElementById("dtEnd");
        var data = JSON.stringify([{ start: start ? start.value : "", end: end ? end.value : "" }]);
        return fetch("api/GetDateRanges", {
            method: "POST",
            headers: { "Content-Type": "application/x-www-form-urlencoded" },
            body: "userData=" + encodeURIComponent(data),
            credentials: "same-origin"
        }).then(function (r) {
            if (!r.ok) { throw new Error("GetDateRanges failed: HTTP " + r.status); }
        });
    };

    // SaveFile(fileName, data): downloads a report file built on the server. Both callers pass
    // Convert.ToBase64String(bytes); a byte array (Uint8Array / number array) is accepted too.
    var mimeTypes = {
        csv: "text/csv", pdf: "application/pdf", xls: "application/vnd.ms-excel",
        xlsx: "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
        txt: "text/plain", json: "application/json"
    };

    window.SaveFile = function (fileName, data) {
        var bytes;
        if (typeof data === "string") {
            var bin = atob(data);
            bytes = new Uint8Array(bin.length);
            for (var i = 0; i < bin.length; i++) { bytes[i] = bin.charCodeAt(i); }
        } else {
            bytes = data instanceof Uint8Array ? data : new Uint8Array(data || []);
        }
        var ext = String(fileName || "").split(".").pop().toLowerCase();
        var blob = new Blob([bytes], { type: mimeTypes[ext] || "application/octet-stream" });
        var url = URL.createObjectURL(blob);
        var a = document.createElement("a");
        a.href = url;
        a.download = fileName || "download";
        a.style.display = "none";
        document.body.appendChild(a);
        a.click();
        document.body.removeChild(a);
        setTimeout(function () { URL.revokeObjectURL(url); }, 1000);
    };
})();
