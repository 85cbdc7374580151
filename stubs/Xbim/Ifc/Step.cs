// Stand-in for the xBIM toolkit's STEP (ISO 10303-21) reading and writing of IFC files: a small
// generic parser whose entity instances become the classes of Xbim.Ifc4.* by name (positional
// attributes listed by each class's [Step]), and the matching writer. Instances of entity types with
// no class here are kept as read and written back unchanged; references to them read as null. Values
// the model does not hold, and modelled values the program left as read, are written back as read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Xbim.Common;
using Xbim.Common.Step21;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc
{
    /// <summary>Names a class's own STEP attributes, in schema order.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    internal sealed class StepAttribute : Attribute
    {
        public string[] Names { get; }
        public StepAttribute(params string[] names) { Names = names; }
    }

    internal static class Step
    {
        public sealed class Ref { public int Label; }
        public sealed class Enum { public string Name; }
        public sealed class Typed { public string Name; public object Value; }
        public static readonly object Derived = new object();

        static readonly Type[] EntityTypes = typeof(Step).Assembly.GetTypes().Where(t => typeof(PersistEntity).IsAssignableFrom(t) && !t.IsAbstract && t.Name.StartsWith("Ifc")).ToArray();
        static readonly Dictionary<string, Type> ValueTypes = typeof(Step).Assembly.GetTypes()
            .Where(t => t.IsValueType && typeof(IIfcValue).IsAssignableFrom(t)).ToDictionary(t => t.Name.ToUpperInvariant());
        static readonly Dictionary<Type, PropertyInfo[]> Attributes = new Dictionary<Type, PropertyInfo[]>();

        public static Dictionary<string, Type> EntityTypesOf(IfcSchemaVersion schema)
        {
            var result = EntityTypes.Where(t => t.Namespace.StartsWith("Xbim.Ifc4.")).ToDictionary(t => t.Name.ToUpperInvariant());
            if (schema == IfcSchemaVersion.Ifc2X3)
                foreach (var t in EntityTypes.Where(t => t.Namespace.StartsWith("Xbim.Ifc2x3.")))
                    result[t.Name.ToUpperInvariant()] = t;
            return result;
        }

        /// <summary>The type's STEP attributes in order; null where no property exposes one.</summary>
        public static PropertyInfo[] AttributesOf(Type type)
        {
            lock (Attributes)
            {
                if (Attributes.TryGetValue(type, out var result)) return result;
                var names = new List<string>();
                for (var t = type; t != null; t = t.BaseType)
                    names.InsertRange(0, t.GetCustomAttribute<StepAttribute>()?.Names ?? new string[0]);
                return Attributes[type] = names.Select(n => type.GetProperty(n, BindingFlags.Public | BindingFlags.Instance)).ToArray();
            }
        }

        // ---- reading ----

        public static IfcSchemaVersion SchemaOf(string header)
        {
            var schema = Regex.Match(header, @"FILE_SCHEMA\s*\(\s*\(\s*'([^']*)'", RegexOptions.IgnoreCase).Groups[1].Value.ToUpperInvariant();
            return schema.StartsWith("IFC2X3") ? IfcSchemaVersion.Ifc2X3 : schema.StartsWith("IFC4") ? IfcSchemaVersion.Ifc4 : IfcSchemaVersion.Unsupported;
        }

        /// <summary>Reads the DATA section into the collection; returns the schema named in the header.</summary>
        public static IfcSchemaVersion Read(string text, EntityCollection instances, ReportProgressDelegate progress)
        {
            text = text.TrimStart('\uFEFF', ' ', '\r', '\n');
            var data = text.IndexOf("DATA;", StringComparison.Ordinal);
            if (!text.StartsWith("ISO-10303-21;") || data < 0)
                throw new NotSupportedException("Not an IFC STEP file (ISO-10303-21 with a DATA section).");
            var schema = SchemaOf(text.Substring(0, data));
            if (schema == IfcSchemaVersion.Unsupported)
                throw new NotSupportedException("Only IFC2X3 and IFC4 schemas are supported.");
            var types = EntityTypesOf(schema);
            var parser = new Parser(text, data + 5);
            var read = new List<(PersistEntity entity, List<object> args)>();
            foreach (var (label, name, args, line) in parser.Instances())
            {
                if (name == null || !types.TryGetValue(name, out var type)) { instances.Unmodelled[label] = line; continue; }
                var entity = (PersistEntity)Activator.CreateInstance(type);
                entity.StepArguments = args;
                instances.Add(entity, label);
                read.Add((entity, args));
            }
            // Progress is reported only twice, at 50 and at 100, while xBIM reports it as parsing
            // goes on.
            progress?.Invoke(50, "Reading entities");
            foreach (var (entity, args) in read)
            {
                var attributes = AttributesOf(entity.GetType());
                for (int i = 0; i < Math.Min(attributes.Length, args.Count); i++)
                {
                    var p = attributes[i];
                    if (p == null || args[i] == null || args[i] == Derived) continue;
                    var value = Convert(p.PropertyType, args[i], instances);
                    if (value == null) continue;
                    if (p.CanWrite) p.SetValue(entity, value);
                    else if (p.GetValue(entity) is IList set) foreach (var item in (IList)value) set.Add(item);
                }
            }
            instances.InvalidateInverses();
            progress?.Invoke(100, "Reading entities");
            return schema;
        }

        static object Convert(Type type, object raw, EntityCollection instances)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            switch (raw)
            {
                case null:
                    return null;
                case Ref r:
                    var entity = instances[r.Label];
                    return t.IsInstanceOfType(entity) ? entity : null;
                case Typed typed:
                    if (t.IsValueType) return Convert(t, typed.Value, instances);
                    return ValueTypes.TryGetValue(typed.Name, out var valueType) && t.IsAssignableFrom(valueType) ? Convert(valueType, typed.Value, instances) : null;
                case List<object> list when t.IsGenericType:
                    var itemType = t.GetGenericArguments()[0];
                    var result = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                    foreach (var item in list.Select(i => Convert(itemType, i, instances)).Where(i => i != null)) result.Add(item);
                    return result;
            }
            if (t == typeof(string)) return raw as string;
            if (t == typeof(bool)) return raw is Enum b ? b.Name == "T" : (object)null;
            if (t == typeof(double)) return raw is string || raw is Enum ? null : (object)System.Convert.ToDouble(raw, CultureInfo.InvariantCulture);
            if (t == typeof(long)) return raw is string || raw is Enum ? null : (object)System.Convert.ToInt64(raw, CultureInfo.InvariantCulture);
            if (t.IsEnum) return raw is Enum e && System.Enum.GetNames(t).Contains(e.Name) ? System.Enum.Parse(t, e.Name) : null;
            if (t.IsValueType && typeof(IIfcValue).IsAssignableFrom(t))
            {
                var parameter = t.GetConstructors().First(c => c.GetParameters().Length == 1).GetParameters()[0].ParameterType;
                var arg = parameter == typeof(bool?) ? (raw is Enum u && u.Name != "U" ? (object)(u.Name == "T") : null) : Convert(parameter, raw, instances);
                return arg == null && parameter != typeof(bool?) ? null : Activator.CreateInstance(t, arg);
            }
            return null;
        }

        sealed class Parser
        {
            readonly string _s;
            int _i;
            public Parser(string s, int start) { _s = s; _i = start; }

            public IEnumerable<(int label, string name, List<object> args, string line)> Instances()
            {
                while (true)
                {
                    SkipBlanks();
                    if (_i >= _s.Length || _s[_i] != '#') yield break;
                    var start = _i++;
                    var label = int.Parse(Word(), CultureInfo.InvariantCulture);
                    SkipBlanks(); _i++; // '='
                    SkipBlanks();
                    string name = null;
                    if (_s[_i] != '(') name = Word().ToUpperInvariant();
                    var args = (List<object>)Value();
                    SkipBlanks(); _i++; // ';'
                    yield return (label, name, args, _s.Substring(start, _i - start));
                }
            }

            void SkipBlanks()
            {
                while (_i < _s.Length)
                {
                    if (char.IsWhiteSpace(_s[_i])) _i++;
                    else if (_s[_i] == '/' && _i + 1 < _s.Length && _s[_i + 1] == '*') { var end = _s.IndexOf("*/", _i + 2, StringComparison.Ordinal); _i = end < 0 ? _s.Length : end + 2; }
                    else break;
                }
            }

            string Word()
            {
                var start = _i;
                while (_i < _s.Length && (char.IsLetterOrDigit(_s[_i]) || "_-+.".IndexOf(_s[_i]) >= 0)) _i++;
                return _s.Substring(start, _i - start);
            }

            object Value()
            {
                SkipBlanks();
                var c = _s[_i];
                switch (c)
                {
                    case '$': _i++; return null;
                    case '*': _i++; return Derived;
                    case '#': _i++; return new Ref { Label = int.Parse(Word(), CultureInfo.InvariantCulture) };
                    case '.': _i++; var e = new Enum { Name = Word().TrimEnd('.').ToUpperInvariant() }; if (_s[_i - 1] != '.') _i++; return e;
                    case '\'': return Text();
                    case '(':
                        _i++;
                        var list = new List<object>();
                        SkipBlanks();
                        while (_s[_i] != ')')
                        {
                            list.Add(Value());
                            SkipBlanks();
                            if (_s[_i] == ',') _i++;
                            SkipBlanks();
                        }
                        _i++;
                        return list;
                }
                if (char.IsDigit(c) || c == '-' || c == '+')
                {
                    var number = Word();
                    return number.IndexOfAny(new[] { '.', 'E', 'e' }) >= 0 ? (object)double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture) : long.Parse(number, CultureInfo.InvariantCulture);
                }
                var typeName = Word().ToUpperInvariant();
                SkipBlanks();
                var values = (List<object>)Value();
                return new Typed { Name = typeName, Value = values.Count == 1 ? values[0] : values };
            }

            /// <summary>A quoted string, decoding '' and the \X\, \X2\ and \S\ escapes.</summary>
            string Text()
            {
                var sb = new StringBuilder();
                _i++;
                while (true)
                {
                    var c = _s[_i++];
                    if (c == '\'')
                    {
                        if (_i < _s.Length && _s[_i] == '\'') { sb.Append('\''); _i++; continue; }
                        return sb.ToString();
                    }
                    if (c == '\\' && _s[_i] == 'X' && _s[_i + 1] == '2' && _s[_i + 2] == '\\')
                    {
                        var end = _s.IndexOf("\\X0\\", _i, StringComparison.Ordinal);
                        var hex = _s.Substring(_i + 3, end - _i - 3);
                        for (int k = 0; k + 4 <= hex.Length; k += 4) sb.Append((char)System.Convert.ToInt32(hex.Substring(k, 4), 16));
                        _i = end + 4;
                    }
                    else if (c == '\\' && _s[_i] == 'X' && _s[_i + 1] == '\\') { sb.Append((char)System.Convert.ToInt32(_s.Substring(_i + 2, 2), 16)); _i += 4; }
                    else if (c == '\\' && _s[_i] == 'S' && _s[_i + 1] == '\\') { sb.Append((char)(_s[_i + 2] + 128)); _i += 3; }
                    else if (c == '\\' && _s[_i] == '\\') { sb.Append('\\'); _i++; }
                    else sb.Append(c);
                }
            }
        }

        // ---- writing ----

        public static void Write(TextWriter writer, IEnumerable<IPersistEntity> entities, IfcSchemaVersion schema, string fileName)
        {
            // The header is always rebuilt with a fixed description and empty author and
            // organisation, so the header read from the opened file is lost. xBIM writes the
            // header it holds for the model.
            writer.Write("ISO-10303-21;\nHEADER;\nFILE_DESCRIPTION(('ViewDefinition [CoordinationView]'),'2;1');\n");
            writer.Write($"FILE_NAME({Quote(Path.GetFileName(fileName))},'{DateTime.Now.ToString("s", CultureInfo.InvariantCulture)}',(''),(''),'','','');\n");
            writer.Write($"FILE_SCHEMA(('{(schema == IfcSchemaVersion.Ifc2X3 ? "IFC2X3" : "IFC4")}'));\nENDSEC;\nDATA;\n");
            var instances = (EntityCollection)entities;
            foreach (var label in entities.Select(e => e.EntityLabel).Concat(instances.Unmodelled.Keys).OrderBy(l => l))
            {
                if (instances.Unmodelled.TryGetValue(label, out var line)) { writer.Write(line + "\n"); continue; }
                var entity = (PersistEntity)instances[label];
                var attributes = AttributesOf(entity.GetType());
                var raw = entity.StepArguments ?? new List<object>();
                var values = Enumerable.Range(0, Math.Max(attributes.Length, raw.Count)).Select(i =>
                    i < raw.Count && raw[i] == Derived ? "*"
                    : i < attributes.Length && attributes[i] != null && (i >= raw.Count || Changed(entity, attributes[i], raw[i], instances)) ? Format(attributes[i].GetValue(entity), attributes[i].PropertyType)
                    : i < raw.Count ? FormatRaw(raw[i]) : "$");
                writer.Write($"#{entity.EntityLabel}={entity.ExpressType.ExpressNameUpper}({string.Join(",", values)});\n");
            }
            writer.Write("ENDSEC;\nEND-ISO-10303-21;\n");
        }

        /// <summary>Whether the model's value differs from the one read (a set read as $ stays empty), so that it is written from the model.</summary>
        static bool Changed(PersistEntity entity, PropertyInfo p, object raw, EntityCollection instances)
            => (raw != null || !(p.GetValue(entity) is ICollection set) || set.Count > 0) && Format(p.GetValue(entity), p.PropertyType) != Format(Convert(p.PropertyType, raw, instances), p.PropertyType);

        static string FormatRaw(object raw)
        {
            switch (raw)
            {
                case null: return "$";
                case Ref r: return "#" + r.Label;
                case Enum e: return "." + e.Name + ".";
                case Typed t: return t.Name + "(" + FormatRaw(t.Value) + ")";
                case List<object> list: return "(" + string.Join(",", list.Select(FormatRaw)) + ")";
                default: return Format(raw, raw.GetType());
            }
        }

        static string Format(object value, Type declared)
        {
            var t = Nullable.GetUnderlyingType(declared) ?? declared;
            switch (value)
            {
                case null: return "$";
                case IPersistEntity entity: return "#" + entity.EntityLabel;
                case string s: return Quote(s);
                case bool b: return b ? ".T." : ".F.";
                case System.Enum e: return "." + e + ".";
                case double d:
                    var text = d.ToString("R", CultureInfo.InvariantCulture);
                    var exponent = text.IndexOf('E');
                    return text.Contains(".") ? text : exponent < 0 ? text + "." : text.Insert(exponent, ".");
                case long _:
                    return System.Convert.ToString(value, CultureInfo.InvariantCulture);
                case IIfcValue v:
                    var inner = v.Value == null ? ".U." : Format(v.Value, v.Value.GetType());
                    return t.IsInterface ? v.GetType().Name.ToUpperInvariant() + "(" + inner + ")" : inner;
                case IEnumerable items:
                    var itemType = t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object);
                    return "(" + string.Join(",", items.Cast<object>().Select(i => Format(i, itemType))) + ")";
            }
            return "$";
        }

        static string Quote(string s)
        {
            var sb = new StringBuilder("'");
            foreach (var c in s)
            {
                if (c == '\'') sb.Append("''");
                else if (c == '\\') sb.Append("\\\\");
                else if (c < 32 || c > 126) sb.Append("\\X2\\").Append(((int)c).ToString("X4")).Append("\\X0\\");
                else sb.Append(c);
            }
            return sb.Append('\'').ToString();
        }
    }
}
