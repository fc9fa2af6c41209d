// Stand-in for DevExpress.Blazor (not served here): the base class and helpers shared by the plain-HTML components
// (unmatched-attribute splatting, reflection field access, value formatting and conversion).
using System.Collections;
using System.Globalization;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DevExpress.Blazor
{
    /// <summary>Base of every stand-in component: unmatched attributes, CssClass and Style go on the root element.</summary>
    public abstract class DxComponentBase : ComponentBase
    {
        [Parameter(CaptureUnmatchedValues = true)] public IDictionary<string, object> Attributes { get; set; }
        [Parameter] public string CssClass { get; set; }
        [Parameter] public string Style { get; set; }

        /// <summary>
        /// Writes an optional default "type" attribute (sequence 0), the unmatched attributes (1), then the merged class (2)
        /// and style (3); a later attribute of the same name wins, so the unmatched ones can replace the default type.
        /// Callers continue with sequence numbers from 4.
        /// </summary>
        protected void AddRootAttributes(RenderTreeBuilder builder, string baseClass, string extraStyle = null, string defaultType = null)
        {
            string attrClass = null, attrStyle = null;
            if (defaultType != null) builder.AddAttribute(0, "type", defaultType);
            if (Attributes != null)
            {
                builder.AddMultipleAttributes(1, Attributes);
                if (Attributes.TryGetValue("class", out var c)) attrClass = Convert.ToString(c, CultureInfo.InvariantCulture);
                if (Attributes.TryGetValue("style", out var s)) attrStyle = Convert.ToString(s, CultureInfo.InvariantCulture);
            }
            builder.AddAttribute(2, "class", Join(" ", baseClass, CssClass, attrClass));
            var style = Join("; ", extraStyle, Style, attrStyle);
            if (!string.IsNullOrEmpty(style)) builder.AddAttribute(3, "style", style);
        }

        /// <summary>Joins the non-empty parts; null when there are none (so the attribute is left out).</summary>
        internal static string Join(string separator, params string[] parts)
        {
            var joined = string.Join(separator, parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim().TrimEnd(';')));
            return joined.Length == 0 ? null : joined;
        }

        internal Task InvokeStateHasChangedAsync() => InvokeAsync(StateHasChanged);
    }

    /// <summary>Reads and writes members named by a (possibly dotted) field name.</summary>
    internal static class FieldAccessor
    {
        public static object GetValue(object item, string fieldName)
        {
            if (item == null || string.IsNullOrEmpty(fieldName)) return null;
            object current = item;
            foreach (var part in fieldName.Split('.'))
            {
                if (current == null) return null;
                if (current is IDictionary<string, object> dict)
                {
                    current = dict.TryGetValue(part, out var v) ? v : null;
                    continue;
                }
                if (current is IDictionary plain)
                {
                    current = plain.Contains(part) ? plain[part] : null;
                    continue;
                }
                if (current is System.Data.DataRow row)
                {
                    current = row.Table.Columns.Contains(part) ? row[part] : null;
                    if (current is DBNull) current = null;
                    continue;
                }
                var member = FindMember(current.GetType(), part);
                current = member switch
                {
                    PropertyInfo p => p.GetValue(current),
                    FieldInfo f => f.GetValue(current),
                    _ => null
                };
            }
            return current;
        }

        public static Type GetMemberType(Type type, string fieldName)
        {
            if (type == null || string.IsNullOrEmpty(fieldName)) return null;
            Type current = type;
            foreach (var part in fieldName.Split('.'))
            {
                var member = FindMember(current, part);
                current = member switch
                {
                    PropertyInfo p => p.PropertyType,
                    FieldInfo f => f.FieldType,
                    _ => null
                };
                if (current == null) return null;
            }
            return current;
        }

        public static bool TrySetValue(object item, string fieldName, object value)
        {
            if (item == null || string.IsNullOrEmpty(fieldName)) return false;
            var parts = fieldName.Split('.');
            object target = item;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                target = GetValue(target, parts[i]);
                if (target == null) return false;
            }
            var member = FindMember(target.GetType(), parts[^1]);
            try
            {
                switch (member)
                {
                    case PropertyInfo p when p.CanWrite:
                        p.SetValue(target, ValueConverter.ChangeType(value, p.PropertyType));
                        return true;
                    case FieldInfo f when !f.IsInitOnly:
                        f.SetValue(target, ValueConverter.ChangeType(value, f.FieldType));
                        return true;
                }
            }
            catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException or ArgumentException)
            {
            }
            return false;
        }

        private static MemberInfo FindMember(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            var prop = type.GetProperty(name, flags);
            if (prop == null && type.IsInterface)
            {
                // Properties of base interfaces are not returned by GetProperty on an interface type.
                prop = type.GetInterfaces().Select(i => i.GetProperty(name, flags)).FirstOrDefault(p => p != null);
            }
            if (prop != null && prop.GetIndexParameters().Length == 0) return prop;
            return type.GetField(name, flags);
        }

        /// <summary>A shallow copy of an object (used as the edit model).</summary>
        public static object ShallowCopy(object item)
        {
            if (item == null) return null;
            var method = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            return method!.Invoke(item, null);
        }
    }

    internal static class ValueFormatter
    {
        public static string Format(object value, string displayFormat)
        {
            if (value == null) return string.Empty;
            var culture = CultureInfo.CurrentCulture;
            if (string.IsNullOrEmpty(displayFormat)) return Convert.ToString(value, culture);
            try
            {
                if (displayFormat.Contains('{')) return string.Format(culture, displayFormat, value);
                if (value is IFormattable formattable) return formattable.ToString(displayFormat, culture);
            }
            catch (FormatException)
            {
            }
            return Convert.ToString(value, culture);
        }
    }

    internal static class ValueConverter
    {
        public static object ChangeType(object value, Type targetType)
        {
            var underlying = Nullable.GetUnderlyingType(targetType);
            if (value == null || (value is string s0 && s0.Length == 0 && targetType != typeof(string)))
            {
                if (!targetType.IsValueType || underlying != null) return null;
                if (value == null) return Activator.CreateInstance(targetType);
            }
            if (targetType.IsInstanceOfType(value)) return value;
            var type = underlying ?? targetType;
            var culture = CultureInfo.CurrentCulture;
            if (value is string s)
            {
                if (type == typeof(string)) return s;
                if (type.IsEnum) return Enum.Parse(type, s, true);
                if (type == typeof(Guid)) return Guid.Parse(s);
                if (type == typeof(DateTime)) return DateTime.Parse(s, CultureInfo.InvariantCulture);
                if (type == typeof(DateTimeOffset)) return DateTimeOffset.Parse(s, CultureInfo.InvariantCulture);
                if (type == typeof(DateOnly)) return DateOnly.FromDateTime(DateTime.Parse(s, CultureInfo.InvariantCulture));
                if (type == typeof(TimeOnly)) return TimeOnly.Parse(s, CultureInfo.InvariantCulture);
                if (type == typeof(TimeSpan)) return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
                if (type == typeof(bool)) return s is "on" or "1" || bool.Parse(s);
                // Numbers from <input type=number> always use the invariant culture.
                return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(string)) return Convert.ToString(value, culture);
            if (type.IsEnum) return Enum.ToObject(type, value);
            return Convert.ChangeType(value, type, culture);
        }

        public static T To<T>(object value) => (T)ChangeType(value, typeof(T));

        public static bool TryTo<T>(object value, out T result)
        {
            try
            {
                result = To<T>(value);
                return true;
            }
            catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException or ArgumentException)
            {
                result = default;
                return false;
            }
        }
    }
}
