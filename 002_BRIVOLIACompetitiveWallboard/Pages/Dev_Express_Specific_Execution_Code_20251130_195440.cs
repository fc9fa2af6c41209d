/*
 * Renders DevExpress combo boxes, check boxes and date editors into a RenderTreeBuilder through
 * generic static helpers, and C# infers each helper's type arguments from the values passed to it.
 * Each page or dialog has its own namespace holding an internal static TypeInference class, so the
 * same method name, such as CreateDxComboBox_0, can appear for several pages without clashing.
 * Every helper takes one path: it opens the generic component at the caller's sequence number,
 * adds each parameter under its component parameter name with the caller's sequence number for
 * that parameter, and then closes the component. The helpers share no state and touch only the
 * builder handed to them.
 */
namespace __Blazor._BRIVOLIA_Competitive_Wallboard.Pages.Roles {

    /// <summary>
    /// Holds the helpers for this page's combo box and check boxes; being internal and static, it
    /// is reachable only from this assembly and carries no instance state.
    /// </summary>
    internal static class TypeInference {
        /// <summary>
        /// Emits a DxComboBox&lt;TData, TValue&gt;, and the type arguments come from the call: an
        /// IEnumerable&lt;Item&gt; for __arg0 and an int for __arg3 give TData = Item and TValue =
        /// int. __arg4 must then be an EventCallback&lt;int&gt;, or the call does not compile.
        /// __arg1 and __arg2 are passed as plain strings naming the item members used for display
        /// text and for the value.
        /// </summary>
        public static void CreateDxComboBox_0<TData, TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Collections.Generic.IEnumerable<TData> __arg0, int __seq1, global::System.String __arg1, int __seq2, global::System.String __arg2, int __seq3, TValue __arg3, int __seq4, global::Microsoft.AspNetCore.Components.EventCallback<TValue> __arg4, int __seq5, global::System.String __arg5, int __seq6, global::System.String __arg6, int __seq7, global::DevExpress.Blazor.DataGridFilteringMode __arg7)
        {
            // Starts the component frame at sequence seq; every AddComponentParameter until
            // CloseComponent attaches to this frame, so all parameters must come between the open
            // and the close.
            __builder.OpenComponent<global::DevExpress.Blazor.DxComboBox<TData, TValue>>(seq);
            // Each parameter gets its own sequence number from the caller. Blazor's diffing
            // matches frames by these numbers from one render to the next, so a given call site
            // should pass the same numbers every time.
            __builder.AddComponentParameter(__seq0, "Data", __arg0);
            __builder.AddComponentParameter(__seq1, "TextFieldName", __arg1);
            __builder.AddComponentParameter(__seq2, "ValueFieldName", __arg2);
            // Value and ValueChanged together form a two-way binding: the combo box reports a
            // selection through the callback, and the caller's handler updates the state that
            // flows back in as Value on the next render.
            __builder.AddComponentParameter(__seq3, "Value", __arg3);
            __builder.AddComponentParameter(__seq4, "ValueChanged", __arg4);
            // The remaining three parameters are styling, the id of the inner input element, and
            // how typed text filters the list; the filtering enum comes from the grid namespace
            // even though this is a combo box.
            __builder.AddComponentParameter(__seq5, "CssClass", __arg5);
            __builder.AddComponentParameter(__seq6, "InputId", __arg6);
            __builder.AddComponentParameter(__seq7, "FilteringMode", __arg7);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Emits a DxCheckBox&lt;T&gt;, where T comes from __arg2 (Checked) and must match __arg3
        /// (CheckedChanged): a bool field gives DxCheckBox&lt;bool&gt;, and a bool? field gives
        /// DxCheckBox&lt;bool?&gt;. __arg6 is the render fragment shown with the box, placed by
        /// __arg1 and __arg4.
        /// </summary>
        public static void CreateDxCheckBox_1<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::DevExpress.Blazor.CheckType __arg0, int __seq1, global::DevExpress.Blazor.LabelPosition __arg1, int __seq2, T __arg2, int __seq3, global::Microsoft.AspNetCore.Components.EventCallback<T> __arg3, int __seq4, global::DevExpress.Blazor.CheckBoxContentAlignment __arg4, int __seq5, bool __arg5, int __seq6, global::Microsoft.AspNetCore.Components.RenderFragment __arg6)
        {
            // The open must pair with the CloseComponent below; a missing close would leave any
            // frames the caller adds later nested inside this check box.
            __builder.OpenComponent<global::DevExpress.Blazor.DxCheckBox<T>>(seq);
            __builder.AddComponentParameter(__seq0, "CheckType", __arg0);
            __builder.AddComponentParameter(__seq1, "LabelPosition", __arg1);
            // Checked and CheckedChanged are the bound value and its change callback; the caller's
            // handler stores the new value so the next render passes it back in.
            __builder.AddComponentParameter(__seq2, "Checked", __arg2);
            __builder.AddComponentParameter(__seq3, "CheckedChanged", __arg3);
            __builder.AddComponentParameter(__seq4, "Alignment", __arg4);
            // ReadOnly is a plain bool per call, so one helper can render either an editable box
            // or a display-only box depending on what the caller passes.
            __builder.AddComponentParameter(__seq5, "ReadOnly", __arg5);
            // ChildContent is added last, but the order of parameter frames has no effect on
            // assignment: the component receives all of them together as one set when the frame is
            // processed.
            __builder.AddComponentParameter(__seq6, "ChildContent", __arg6);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Takes the same parameters in the same order and has the same body as CreateDxCheckBox_1;
        /// as a separate method, it can be changed for its own call site without affecting the
        /// others.
        /// </summary>
        public static void CreateDxCheckBox_2<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::DevExpress.Blazor.CheckType __arg0, int __seq1, global::DevExpress.Blazor.LabelPosition __arg1, int __seq2, T __arg2, int __seq3, global::Microsoft.AspNetCore.Components.EventCallback<T> __arg3, int __seq4, global::DevExpress.Blazor.CheckBoxContentAlignment __arg4, int __seq5, bool __arg5, int __seq6, global::Microsoft.AspNetCore.Components.RenderFragment __arg6)
        {
            // The component type is DxCheckBox<T>, just as in the helper above; T is inferred
            // afresh at each call from that call's Checked argument.
            __builder.OpenComponent<global::DevExpress.Blazor.DxCheckBox<T>>(seq);
            __builder.AddComponentParameter(__seq0, "CheckType", __arg0);
            __builder.AddComponentParameter(__seq1, "LabelPosition", __arg1);
            __builder.AddComponentParameter(__seq2, "Checked", __arg2);
            __builder.AddComponentParameter(__seq3, "CheckedChanged", __arg3);
            __builder.AddComponentParameter(__seq4, "Alignment", __arg4);
            __builder.AddComponentParameter(__seq5, "ReadOnly", __arg5);
            __builder.AddComponentParameter(__seq6, "ChildContent", __arg6);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Identical in shape to CreateDxCheckBox_1 and _2; only the numeric suffix tells it apart
        /// within this class.
        /// </summary>
        public static void CreateDxCheckBox_3<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::DevExpress.Blazor.CheckType __arg0, int __seq1, global::DevExpress.Blazor.LabelPosition __arg1, int __seq2, T __arg2, int __seq3, global::Microsoft.AspNetCore.Components.EventCallback<T> __arg3, int __seq4, global::DevExpress.Blazor.CheckBoxContentAlignment __arg4, int __seq5, bool __arg5, int __seq6, global::Microsoft.AspNetCore.Components.RenderFragment __arg6)
        {
            // Opens at the caller's seq, which must not collide with other frames in the same
            // render sequence, or the diff could match this box to the wrong frame.
            __builder.OpenComponent<global::DevExpress.Blazor.DxCheckBox<T>>(seq);
            __builder.AddComponentParameter(__seq0, "CheckType", __arg0);
            __builder.AddComponentParameter(__seq1, "LabelPosition", __arg1);
            __builder.AddComponentParameter(__seq2, "Checked", __arg2);
            __builder.AddComponentParameter(__seq3, "CheckedChanged", __arg3);
            __builder.AddComponentParameter(__seq4, "Alignment", __arg4);
            __builder.AddComponentParameter(__seq5, "ReadOnly", __arg5);
            __builder.AddComponentParameter(__seq6, "ChildContent", __arg6);
            __builder.CloseComponent();
        }
        /// <summary>
        /// The same seven parameters again; a caller passing true for __arg5 gets a check box the
        /// user cannot toggle, whatever CheckedChanged holds.
        /// </summary>
        public static void CreateDxCheckBox_4<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::DevExpress.Blazor.CheckType __arg0, int __seq1, global::DevExpress.Blazor.LabelPosition __arg1, int __seq2, T __arg2, int __seq3, global::Microsoft.AspNetCore.Components.EventCallback<T> __arg3, int __seq4, global::DevExpress.Blazor.CheckBoxContentAlignment __arg4, int __seq5, bool __arg5, int __seq6, global::Microsoft.AspNetCore.Components.RenderFragment __arg6)
        {
            // Opens a DxCheckBox<T>; with a bool? argument, T is bool?, so Checked can also carry
            // null.
            __builder.OpenComponent<global::DevExpress.Blazor.DxCheckBox<T>>(seq);
            __builder.AddComponentParameter(__seq0, "CheckType", __arg0);
            __builder.AddComponentParameter(__seq1, "LabelPosition", __arg1);
            __builder.AddComponentParameter(__seq2, "Checked", __arg2);
            __builder.AddComponentParameter(__seq3, "CheckedChanged", __arg3);
            __builder.AddComponentParameter(__seq4, "Alignment", __arg4);
            __builder.AddComponentParameter(__seq5, "ReadOnly", __arg5);
            __builder.AddComponentParameter(__seq6, "ChildContent", __arg6);
            __builder.CloseComponent();
        }
        /// <summary>
        /// The last of the five identically shaped check box helpers in this class; any change to
        /// the parameter list has to be made at the call that uses this exact name.
        /// </summary>
        public static void CreateDxCheckBox_5<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::DevExpress.Blazor.CheckType __arg0, int __seq1, global::DevExpress.Blazor.LabelPosition __arg1, int __seq2, T __arg2, int __seq3, global::Microsoft.AspNetCore.Components.EventCallback<T> __arg3, int __seq4, global::DevExpress.Blazor.CheckBoxContentAlignment __arg4, int __seq5, bool __arg5, int __seq6, global::Microsoft.AspNetCore.Components.RenderFragment __arg6)
        {
            // Opens the frame that the seven parameter frames below belong to.
            __builder.OpenComponent<global::DevExpress.Blazor.DxCheckBox<T>>(seq);
            __builder.AddComponentParameter(__seq0, "CheckType", __arg0);
            __builder.AddComponentParameter(__seq1, "LabelPosition", __arg1);
            __builder.AddComponentParameter(__seq2, "Checked", __arg2);
            __builder.AddComponentParameter(__seq3, "CheckedChanged", __arg3);
            __builder.AddComponentParameter(__seq4, "Alignment", __arg4);
            __builder.AddComponentParameter(__seq5, "ReadOnly", __arg5);
            __builder.AddComponentParameter(__seq6, "ChildContent", __arg6);
            // Closes the check box frame, so the caller can continue adding sibling frames at the
            // original nesting level.
            __builder.CloseComponent();
        }
    }
}
namespace __Blazor._BRIVOLIA_Competitive_Wallboard.Pages.QueueCallLogReportsGrid {

    /// <summary>
    /// Holds two date editor helpers and one combo box helper for this page, kept in their own
    /// namespace so their names cannot clash with the identically named helpers of the other report
    /// pages.
    /// </summary>
    internal static class TypeInference {
        /// <summary>
        /// Emits a DxDateEdit&lt;T&gt;. T comes from __arg3 (Date), and __arg4 and __arg5 must
        /// agree with it: a DateTime property gives DxDateEdit&lt;DateTime&gt;, which needs an
        /// EventCallback&lt;DateTime&gt; and an Expression&lt;Func&lt;DateTime&gt;&gt;, while a
        /// DateTime? property gives DxDateEdit&lt;DateTime?&gt;.
        /// </summary>
        public static void CreateDxDateEdit_0<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.String __arg0, int __seq1, global::System.Object __arg1, int __seq2, global::System.Boolean __arg2, int __seq3, T __arg3, int __seq4, global::Microsoft.AspNetCore.Components.EventCallback<T> __arg4, int __seq5, global::System.Linq.Expressions.Expression<global::System.Func<T>> __arg5) {
            __builder.OpenComponent<global::DevExpress.Blazor.DxDateEdit<T>>(seq);
            __builder.AddComponentParameter(__seq0, "CssClass", __arg0);
            // "style" is lowercase and typed as object, so whatever value the caller builds is
            // passed through unchanged rather than checked against a typed parameter here.
            __builder.AddComponentParameter(__seq1, "style", __arg1);
            // TimeSectionVisible is a Boolean per call, so the same helper can render a date-only
            // editor or one that also shows a time section.
            __builder.AddComponentParameter(__seq2, "TimeSectionVisible", __arg2);
            __builder.AddComponentParameter(__seq3, "Date", __arg3);
            __builder.AddComponentParameter(__seq4, "DateChanged", __arg4);
            // DateExpression is a lambda naming the bound member; Blazor binding supplies it
            // alongside Date and DateChanged so the editor can identify the field it edits, for
            // example when matching validation messages to that field.
            __builder.AddComponentParameter(__seq5, "DateExpression", __arg5);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Identical to CreateDxDateEdit_0 apart from its name; each helper is tied to its own
        /// call, so both keep their separate signatures even though the bodies match.
        /// </summary>
        public static void CreateDxDateEdit_1<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.String __arg0, int __seq1, global::System.Object __arg1, int __seq2, global::System.Boolean __arg2, int __seq3, T __arg3, int __seq4, global::Microsoft.AspNetCore.Components.EventCallback<T> __arg4, int __seq5, global::System.Linq.Expressions.Expression<global::System.Func<T>> __arg5) {
            __builder.OpenComponent<global::DevExpress.Blazor.DxDateEdit<T>>(seq);
            __builder.AddComponentParameter(__seq0, "CssClass", __arg0);
            __builder.AddComponentParameter(__seq1, "style", __arg1);
            __builder.AddComponentParameter(__seq2, "TimeSectionVisible", __arg2);
            __builder.AddComponentParameter(__seq3, "Date", __arg3);
            __builder.AddComponentParameter(__seq4, "DateChanged", __arg4);
            __builder.AddComponentParameter(__seq5, "DateExpression", __arg5);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Emits a DxComboBox&lt;TData, TValue&gt;, where TValue comes from __arg1 (Value) and must
        /// match __arg7 (ValueChanged): an IEnumerable&lt;string&gt; for __arg0 with a string value
        /// gives DxComboBox&lt;string, string&gt;. __arg5 names the member used for display text,
        /// and no value field name is passed here.
        /// </summary>
        public static void CreateDxComboBox_2<TData, TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Collections.Generic.IEnumerable<TData> __arg0, int __seq1, TValue __arg1, int __seq2, global::System.String __arg2, int __seq3, global::System.Object __arg3, int __seq4, global::DevExpress.Blazor.ListRenderMode __arg4, int __seq5, global::System.String __arg5, int __seq6, global::DevExpress.Blazor.DataGridFilteringMode __arg6, int __seq7, global::Microsoft.AspNetCore.Components.EventCallback<TValue> __arg7, int __seq8, global::System.String __arg8) {
            __builder.OpenComponent<global::DevExpress.Blazor.DxComboBox<TData, TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Data", __arg0);
            __builder.AddComponentParameter(__seq1, "Value", __arg1);
            __builder.AddComponentParameter(__seq2, "CssClass", __arg2);
            // The style value is typed object, the same as in the date editors above, and is added
            // under the lowercase name "style".
            __builder.AddComponentParameter(__seq3, "style", __arg3);
            __builder.AddComponentParameter(__seq4, "ListRenderMode", __arg4);
            __builder.AddComponentParameter(__seq5, "TextFieldName", __arg5);
            __builder.AddComponentParameter(__seq6, "FilteringMode", __arg6);
            // ValueChanged comes after FilteringMode here, unlike the Roles combo box, but since
            // the component gets all parameters as one set, the binding works the same.
            __builder.AddComponentParameter(__seq7, "ValueChanged", __arg7);
            __builder.AddComponentParameter(__seq8, "InputId", __arg8);
            // Closes the combo box frame; all nine parameters above belong to it.
            __builder.CloseComponent();
        }
    }
}
namespace __Blazor._BRIVOLIA_Competitive_Wallboard.Pages.Logs {

    /// <summary>
    /// Holds the single combo box helper for this page.
    /// </summary>
    internal static class TypeInference {
        /// <summary>
        /// Emits a DxComboBox&lt;TData, TValue&gt; with seven parameters and no text or value field
        /// names. TValue is inferred from __arg1 and must match the EventCallback in __arg5; a
        /// List&lt;string&gt; for __arg0 and a string value give DxComboBox&lt;string, string&gt;.
        /// </summary>
        public static void CreateDxComboBox_0<TData, TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Collections.Generic.IEnumerable<TData> __arg0, int __seq1, TValue __arg1, int __seq2, global::System.String __arg2, int __seq3, global::DevExpress.Blazor.ListRenderMode __arg3, int __seq4, global::DevExpress.Blazor.DataGridFilteringMode __arg4, int __seq5, global::Microsoft.AspNetCore.Components.EventCallback<TValue> __arg5, int __seq6, global::System.String __arg6) {
            __builder.OpenComponent<global::DevExpress.Blazor.DxComboBox<TData, TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Data", __arg0);
            __builder.AddComponentParameter(__seq1, "Value", __arg1);
            __builder.AddComponentParameter(__seq2, "CssClass", __arg2);
            // ListRenderMode is an enum chosen at the call; this helper only forwards it.
            __builder.AddComponentParameter(__seq3, "ListRenderMode", __arg3);
            __builder.AddComponentParameter(__seq4, "FilteringMode", __arg4);
            __builder.AddComponentParameter(__seq5, "ValueChanged", __arg5);
            __builder.AddComponentParameter(__seq6, "InputId", __arg6);
            // Closes the frame opened above, after the input id is added.
            __builder.CloseComponent();
        }
    }
}
namespace __Blazor._BRIVOLIA_Competitive_Wallboard.Pages.Index {

    /// <summary>
    /// Holds the single check box helper for this page.
    /// </summary>
    internal static class TypeInference {
        /// <summary>
        /// Emits a DxCheckBox&lt;T&gt; that, unlike the Roles helpers, also receives
        /// CheckedExpression and CssClass but no CheckType or ReadOnly. T must be the same in
        /// __arg3, __arg4 and __arg5, so binding a bool property gives DxCheckBox&lt;bool&gt; with
        /// an Expression&lt;Func&lt;bool&gt;&gt;.
        /// </summary>
        public static void CreateDxCheckBox_0<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::DevExpress.Blazor.LabelPosition __arg0, int __seq1, global::DevExpress.Blazor.CheckBoxContentAlignment __arg1, int __seq2, global::System.String __arg2, int __seq3, T __arg3, int __seq4, global::Microsoft.AspNetCore.Components.EventCallback<T> __arg4, int __seq5, global::System.Linq.Expressions.Expression<global::System.Func<T>> __arg5, int __seq6, global::Microsoft.AspNetCore.Components.RenderFragment __arg6) {
            __builder.OpenComponent<global::DevExpress.Blazor.DxCheckBox<T>>(seq);
            __builder.AddComponentParameter(__seq0, "LabelPosition", __arg0);
            __builder.AddComponentParameter(__seq1, "Alignment", __arg1);
            __builder.AddComponentParameter(__seq2, "CssClass", __arg2);
            __builder.AddComponentParameter(__seq3, "Checked", __arg3);
            __builder.AddComponentParameter(__seq4, "CheckedChanged", __arg4);
            // CheckedExpression names the bound member, in the same way as DateExpression for the
            // date editors.
            __builder.AddComponentParameter(__seq5, "CheckedExpression", __arg5);
            __builder.AddComponentParameter(__seq6, "ChildContent", __arg6);
            __builder.CloseComponent();
        }
    }
}
namespace __Blazor._BRIVOLIA_Competitive_Wallboard.Pages.GridColumnSettingsRazor {

    /// <summary>
    /// Holds the combo box helper for this page; its signature matches the Logs helper, and the
    /// separate namespace keeps the two apart.
    /// </summary>
    internal static class TypeInference {
        /// <summary>
        /// Seven parameters in the same order as the Logs combo box: data, value, class, list mode,
        /// filtering, change callback and input id, with TValue shared by __arg1 and __arg5.
        /// </summary>
        public static void CreateDxComboBox_0<TData, TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Collections.Generic.IEnumerable<TData> __arg0, int __seq1, TValue __arg1, int __seq2, global::System.String __arg2, int __seq3, global::DevExpress.Blazor.ListRenderMode __arg3, int __seq4, global::DevExpress.Blazor.DataGridFilteringMode __arg4, int __seq5, global::Microsoft.AspNetCore.Components.EventCallback<TValue> __arg5, int __seq6, global::System.String __arg6) {
            __builder.OpenComponent<global::DevExpress.Blazor.DxComboBox<TData, TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Data", __arg0);
            __builder.AddComponentParameter(__seq1, "Value", __arg1);
            __builder.AddComponentParameter(__seq2, "CssClass", __arg2);
            __builder.AddComponentParameter(__seq3, "ListRenderMode", __arg3);
            __builder.AddComponentParameter(__seq4, "FilteringMode", __arg4);
            __builder.AddComponentParameter(__seq5, "ValueChanged", __arg5);
            __builder.AddComponentParameter(__seq6, "InputId", __arg6);
            // Closes the combo box, after which the caller's builder is back at the enclosing
            // level.
            __builder.CloseComponent();
        }
    }
}
namespace __Blazor._BRIVOLIA_Competitive_Wallboard.Pages.GridColumnSettings {

    /// <summary>
    /// Holds the combo box helper for this page, which adds a style value to the Logs-style
    /// parameter list.
    /// </summary>
    internal static class TypeInference {
        /// <summary>
        /// Same as the GridColumnSettingsRazor helper plus __arg7, an object added as "style" after
        /// the input id. With an IEnumerable&lt;Item&gt; and an int value, the result is
        /// DxComboBox&lt;Item, int&gt;, and __arg5 must be an EventCallback&lt;int&gt;.
        /// </summary>
        public static void CreateDxComboBox_0<TData, TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Collections.Generic.IEnumerable<TData> __arg0, int __seq1, TValue __arg1, int __seq2, global::System.String __arg2, int __seq3, global::DevExpress.Blazor.ListRenderMode __arg3, int __seq4, global::DevExpress.Blazor.DataGridFilteringMode __arg4, int __seq5, global::Microsoft.AspNetCore.Components.EventCallback<TValue> __arg5, int __seq6, global::System.String __arg6, int __seq7, global::System.Object __arg7) {
            __builder.OpenComponent<global::DevExpress.Blazor.DxComboBox<TData, TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Data", __arg0);
            __builder.AddComponentParameter(__seq1, "Value", __arg1);
            __builder.AddComponentParameter(__seq2, "CssClass", __arg2);
            __builder.AddComponentParameter(__seq3, "ListRenderMode", __arg3);
            __builder.AddComponentParameter(__seq4, "FilteringMode", __arg4);
            __builder.AddComponentParameter(__seq5, "ValueChanged", __arg5);
            __builder.AddComponentParameter(__seq6, "InputId", __arg6);
            // The style frame takes the caller's __seq7, the eighth parameter sequence number for
            // this component.
            __builder.AddComponentParameter(__seq7, "style", __arg7);
            __builder.CloseComponent();
        }
    }
}
namespace __Blazor._BRIVOLIA_Competitive_Wallboard.Pages.CallLogReportGrid {

    /// <summary>
    /// Holds helpers with exactly the same signatures and bodies as those of
    /// QueueCallLogReportsGrid; the different namespace is what lets both sets exist under the same
    /// class and method names.
    /// </summary>
    internal static class TypeInference {
        /// <summary>
        /// Emits a DxDateEdit&lt;T&gt; whose T is fixed by the Date argument, so the callback and
        /// the expression must use that same type; for example, all three use DateTime? when the
        /// bound property is nullable.
        /// </summary>
        public static void CreateDxDateEdit_0<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.String __arg0, int __seq1, global::System.Object __arg1, int __seq2, global::System.Boolean __arg2, int __seq3, T __arg3, int __seq4, global::Microsoft.AspNetCore.Components.EventCallback<T> __arg4, int __seq5, global::System.Linq.Expressions.Expression<global::System.Func<T>> __arg5) {
            __builder.OpenComponent<global::DevExpress.Blazor.DxDateEdit<T>>(seq);
            __builder.AddComponentParameter(__seq0, "CssClass", __arg0);
            __builder.AddComponentParameter(__seq1, "style", __arg1);
            __builder.AddComponentParameter(__seq2, "TimeSectionVisible", __arg2);
            __builder.AddComponentParameter(__seq3, "Date", __arg3);
            __builder.AddComponentParameter(__seq4, "DateChanged", __arg4);
            __builder.AddComponentParameter(__seq5, "DateExpression", __arg5);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Same body as CreateDxDateEdit_0 in this class; only the name differs, so each call keeps
        /// its own helper.
        /// </summary>
        public static void CreateDxDateEdit_1<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.String __arg0, int __seq1, global::System.Object __arg1, int __seq2, global::System.Boolean __arg2, int __seq3, T __arg3, int __seq4, global::Microsoft.AspNetCore.Components.EventCallback<T> __arg4, int __seq5, global::System.Linq.Expressions.Expression<global::System.Func<T>> __arg5) {
            __builder.OpenComponent<global::DevExpress.Blazor.DxDateEdit<T>>(seq);
            __builder.AddComponentParameter(__seq0, "CssClass", __arg0);
            __builder.AddComponentParameter(__seq1, "style", __arg1);
            __builder.AddComponentParameter(__seq2, "TimeSectionVisible", __arg2);
            __builder.AddComponentParameter(__seq3, "Date", __arg3);
            __builder.AddComponentParameter(__seq4, "DateChanged", __arg4);
            __builder.AddComponentParameter(__seq5, "DateExpression", __arg5);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Combo box with nine parameters, including style and a text field name. TValue is
        /// inferred from __arg1 and checked against the EventCallback in __arg7.
        /// </summary>
        public static void CreateDxComboBox_2<TData, TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Collections.Generic.IEnumerable<TData> __arg0, int __seq1, TValue __arg1, int __seq2, global::System.String __arg2, int __seq3, global::System.Object __arg3, int __seq4, global::DevExpress.Blazor.ListRenderMode __arg4, int __seq5, global::System.String __arg5, int __seq6, global::DevExpress.Blazor.DataGridFilteringMode __arg6, int __seq7, global::Microsoft.AspNetCore.Components.EventCallback<TValue> __arg7, int __seq8, global::System.String __arg8) {
            __builder.OpenComponent<global::DevExpress.Blazor.DxComboBox<TData, TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Data", __arg0);
            __builder.AddComponentParameter(__seq1, "Value", __arg1);
            __builder.AddComponentParameter(__seq2, "CssClass", __arg2);
            __builder.AddComponentParameter(__seq3, "style", __arg3);
            __builder.AddComponentParameter(__seq4, "ListRenderMode", __arg4);
            __builder.AddComponentParameter(__seq5, "TextFieldName", __arg5);
            __builder.AddComponentParameter(__seq6, "FilteringMode", __arg6);
            __builder.AddComponentParameter(__seq7, "ValueChanged", __arg7);
            __builder.AddComponentParameter(__seq8, "InputId", __arg8);
            __builder.CloseComponent();
        }
    }
}
namespace __Blazor._BRIVOLIA_Competitive_Wallboard.Pages.AgentStatusReportGrid {

    /// <summary>
    /// A third copy of the two date editor helpers and the combo box helper, separated by namespace
    /// from the two report pages above.
    /// </summary>
    internal static class TypeInference {
        /// <summary>
        /// DxDateEdit&lt;T&gt; with the same six parameters; the caller's sequence numbers must
        /// stay fixed for this call site across renders so the diff keeps the editor's state.
        /// </summary>
        public static void CreateDxDateEdit_0<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.String __arg0, int __seq1, global::System.Object __arg1, int __seq2, global::System.Boolean __arg2, int __seq3, T __arg3, int __seq4, global::Microsoft.AspNetCore.Components.EventCallback<T> __arg4, int __seq5, global::System.Linq.Expressions.Expression<global::System.Func<T>> __arg5) {
            __builder.OpenComponent<global::DevExpress.Blazor.DxDateEdit<T>>(seq);
            __builder.AddComponentParameter(__seq0, "CssClass", __arg0);
            __builder.AddComponentParameter(__seq1, "style", __arg1);
            __builder.AddComponentParameter(__seq2, "TimeSectionVisible", __arg2);
            __builder.AddComponentParameter(__seq3, "Date", __arg3);
            __builder.AddComponentParameter(__seq4, "DateChanged", __arg4);
            __builder.AddComponentParameter(__seq5, "DateExpression", __arg5);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Identical to CreateDxDateEdit_0 except for the name.
        /// </summary>
        public static void CreateDxDateEdit_1<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.String __arg0, int __seq1, global::System.Object __arg1, int __seq2, global::System.Boolean __arg2, int __seq3, T __arg3, int __seq4, global::Microsoft.AspNetCore.Components.EventCallback<T> __arg4, int __seq5, global::System.Linq.Expressions.Expression<global::System.Func<T>> __arg5) {
            __builder.OpenComponent<global::DevExpress.Blazor.DxDateEdit<T>>(seq);
            __builder.AddComponentParameter(__seq0, "CssClass", __arg0);
            __builder.AddComponentParameter(__seq1, "style", __arg1);
            __builder.AddComponentParameter(__seq2, "TimeSectionVisible", __arg2);
            __builder.AddComponentParameter(__seq3, "Date", __arg3);
            __builder.AddComponentParameter(__seq4, "DateChanged", __arg4);
            __builder.AddComponentParameter(__seq5, "DateExpression", __arg5);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Combo box helper identical to those in the two other report namespaces; a change to one
        /// does not carry over to the others.
        /// </summary>
        public static void CreateDxComboBox_2<TData, TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Collections.Generic.IEnumerable<TData> __arg0, int __seq1, TValue __arg1, int __seq2, global::System.String __arg2, int __seq3, global::System.Object __arg3, int __seq4, global::DevExpress.Blazor.ListRenderMode __arg4, int __seq5, global::System.String __arg5, int __seq6, global::DevExpress.Blazor.DataGridFilteringMode __arg6, int __seq7, global::Microsoft.AspNetCore.Components.EventCallback<TValue> __arg7, int __seq8, global::System.String __arg8) {
            __builder.OpenComponent<global::DevExpress.Blazor.DxComboBox<TData, TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Data", __arg0);
            __builder.AddComponentParameter(__seq1, "Value", __arg1);
            __builder.AddComponentParameter(__seq2, "CssClass", __arg2);
            __builder.AddComponentParameter(__seq3, "style", __arg3);
            __builder.AddComponentParameter(__seq4, "ListRenderMode", __arg4);
            __builder.AddComponentParameter(__seq5, "TextFieldName", __arg5);
            __builder.AddComponentParameter(__seq6, "FilteringMode", __arg6);
            __builder.AddComponentParameter(__seq7, "ValueChanged", __arg7);
            __builder.AddComponentParameter(__seq8, "InputId", __arg8);
            __builder.CloseComponent();
        }
    }
}
namespace __Blazor._BRIVOLIA_Competitive_Wallboard.Pages.AgentSettings {

    /// <summary>
    /// Holds one check box helper and one combo box helper for this page, each with a shorter
    /// parameter list than the similar helpers elsewhere.
    /// </summary>
    internal static class TypeInference {
        /// <summary>
        /// Emits a DxCheckBox&lt;T&gt; with only layout, the binding pair and child content; with
        /// no ReadOnly parameter passed, the component uses its own default for that setting.
        /// </summary>
        public static void CreateDxCheckBox_0<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::DevExpress.Blazor.LabelPosition __arg0, int __seq1, global::DevExpress.Blazor.CheckBoxContentAlignment __arg1, int __seq2, T __arg2, int __seq3, global::Microsoft.AspNetCore.Components.EventCallback<T> __arg3, int __seq4, global::Microsoft.AspNetCore.Components.RenderFragment __arg4) {
            __builder.OpenComponent<global::DevExpress.Blazor.DxCheckBox<T>>(seq);
            __builder.AddComponentParameter(__seq0, "LabelPosition", __arg0);
            __builder.AddComponentParameter(__seq1, "Alignment", __arg1);
            __builder.AddComponentParameter(__seq2, "Checked", __arg2);
            __builder.AddComponentParameter(__seq3, "CheckedChanged", __arg3);
            __builder.AddComponentParameter(__seq4, "ChildContent", __arg4);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Emits a DxComboBox&lt;TData, TValue&gt; without CssClass or a text field name, and with
        /// style passed last as an object. TValue is inferred from __arg1 and must match the
        /// EventCallback in __arg4.
        /// </summary>
        public static void CreateDxComboBox_1<TData, TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Collections.Generic.IEnumerable<TData> __arg0, int __seq1, TValue __arg1, int __seq2, global::DevExpress.Blazor.ListRenderMode __arg2, int __seq3, global::DevExpress.Blazor.DataGridFilteringMode __arg3, int __seq4, global::Microsoft.AspNetCore.Components.EventCallback<TValue> __arg4, int __seq5, global::System.String __arg5, int __seq6, global::System.Object __arg6) {
            __builder.OpenComponent<global::DevExpress.Blazor.DxComboBox<TData, TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Data", __arg0);
            __builder.AddComponentParameter(__seq1, "Value", __arg1);
            __builder.AddComponentParameter(__seq2, "ListRenderMode", __arg2);
            __builder.AddComponentParameter(__seq3, "FilteringMode", __arg3);
            __builder.AddComponentParameter(__seq4, "ValueChanged", __arg4);
            __builder.AddComponentParameter(__seq5, "InputId", __arg5);
            __builder.AddComponentParameter(__seq6, "style", __arg6);
            // Closes the frame after the style value, the seventh parameter of this component.
            __builder.CloseComponent();
        }
    }
}
namespace __Blazor._BRIVOLIA_Competitive_Wallboard.Helpers.ChangelogDialog {

    /// <summary>
    /// Holds the check box helper for the changelog dialog, under the Helpers namespace rather than
    /// Pages.
    /// </summary>
    internal static class TypeInference {
        /// <summary>
        /// Emits a DxCheckBox&lt;T&gt; with a CSS class, the Checked, CheckedChanged and
        /// CheckedExpression trio, and child content; all three binding parameters share T, so a
        /// bool field gives DxCheckBox&lt;bool&gt;.
        /// </summary>
        public static void CreateDxCheckBox_0<T>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.String __arg0, int __seq1, T __arg1, int __seq2, global::Microsoft.AspNetCore.Components.EventCallback<T> __arg2, int __seq3, global::System.Linq.Expressions.Expression<global::System.Func<T>> __arg3, int __seq4, global::Microsoft.AspNetCore.Components.RenderFragment __arg4) {
            __builder.OpenComponent<global::DevExpress.Blazor.DxCheckBox<T>>(seq);
            __builder.AddComponentParameter(__seq0, "CssClass", __arg0);
            __builder.AddComponentParameter(__seq1, "Checked", __arg1);
            __builder.AddComponentParameter(__seq2, "CheckedChanged", __arg2);
            __builder.AddComponentParameter(__seq3, "CheckedExpression", __arg3);
            __builder.AddComponentParameter(__seq4, "ChildContent", __arg4);

            // Closes the check box frame that was opened at seq, after its five parameters.
            __builder.CloseComponent();
        }
    }
}
