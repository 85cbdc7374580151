// Stand-in for the xBIM toolkit's Xbim.Ifc4.MeasureResource value types (IFC defined types such
// as IfcLabel or IfcLengthMeasure): each wraps one value and converts to or from it implicitly
// where a caller needs that.
using System.Collections.Generic;
using Xbim.Ifc4.Interfaces;

namespace Xbim.Ifc4.MeasureResource
{
    public struct IfcLabel : IIfcValue { readonly string _v; public IfcLabel(string v) { _v = v; } public object Value => _v; public static implicit operator IfcLabel(string v) => new IfcLabel(v); public static implicit operator string(IfcLabel v) => v._v; public override string ToString() => _v; }
    /// <summary>
    /// IfcText and IfcIdentifier here convert only to string, and most measure types below convert
    /// neither way. The xBIM toolkit's value types also convert implicitly from their underlying
    /// value. A plain string or number assigned to such a property therefore builds against the
    /// toolkit but not against this stub, which is why the tests construct IfcIdentifier
    /// explicitly.
    /// </summary>
    public struct IfcText : IIfcValue { readonly string _v; public IfcText(string v) { _v = v; } public object Value => _v; public static implicit operator string(IfcText v) => v._v; public override string ToString() => _v; }
    public struct IfcIdentifier : IIfcValue { readonly string _v; public IfcIdentifier(string v) { _v = v; } public object Value => _v; public static implicit operator string(IfcIdentifier v) => v._v; public override string ToString() => _v; }
    public struct IfcGloballyUniqueId : IIfcValue { readonly string _v; public IfcGloballyUniqueId(string v) { _v = v; } public object Value => _v; public static implicit operator IfcGloballyUniqueId(string v) => new IfcGloballyUniqueId(v); public override string ToString() => _v; }
    public struct IfcLengthMeasure : IIfcValue { readonly double _v; public IfcLengthMeasure(double v) { _v = v; } public object Value => _v; public static implicit operator IfcLengthMeasure(double v) => new IfcLengthMeasure(v); public static implicit operator double(IfcLengthMeasure v) => v._v; public override string ToString() => _v.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    public struct IfcPositiveLengthMeasure : IIfcValue { readonly double _v; public IfcPositiveLengthMeasure(double v) { _v = v; } public object Value => _v; public static implicit operator double(IfcPositiveLengthMeasure v) => v._v; public override string ToString() => _v.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    public struct IfcAreaMeasure : IIfcValue { readonly double _v; public IfcAreaMeasure(double v) { _v = v; } public object Value => _v; public override string ToString() => _v.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    public struct IfcVolumeMeasure : IIfcValue { readonly double _v; public IfcVolumeMeasure(double v) { _v = v; } public object Value => _v; public override string ToString() => _v.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    public struct IfcPlaneAngleMeasure : IIfcValue { readonly double _v; public IfcPlaneAngleMeasure(double v) { _v = v; } public object Value => _v; public override string ToString() => _v.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    public struct IfcRatioMeasure : IIfcValue { readonly double _v; public IfcRatioMeasure(double v) { _v = v; } public object Value => _v; public override string ToString() => _v.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    public struct IfcPositiveRatioMeasure : IIfcValue { readonly double _v; public IfcPositiveRatioMeasure(double v) { _v = v; } public object Value => _v; public override string ToString() => _v.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    public struct IfcNormalisedRatioMeasure : IIfcValue { readonly double _v; public IfcNormalisedRatioMeasure(double v) { _v = v; } public object Value => _v; public override string ToString() => _v.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    public struct IfcReal : IIfcValue { readonly double _v; public IfcReal(double v) { _v = v; } public object Value => _v; public static implicit operator IfcReal(double v) => new IfcReal(v); public static implicit operator double(IfcReal v) => v._v; public override string ToString() => _v.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    public struct IfcCountMeasure : IIfcValue { readonly double _v; public IfcCountMeasure(double v) { _v = v; } public object Value => _v; public override string ToString() => _v.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    public struct IfcInteger : IIfcValue { readonly long _v; public IfcInteger(long v) { _v = v; } public object Value => _v; public override string ToString() => _v.ToString(); }
    public struct IfcDimensionCount : IIfcValue { readonly long _v; public IfcDimensionCount(long v) { _v = v; } public object Value => _v; public static implicit operator IfcDimensionCount(long v) => new IfcDimensionCount(v); public override string ToString() => _v.ToString(); }
    public struct IfcBoolean : IIfcValue { readonly bool _v; public IfcBoolean(bool v) { _v = v; } public object Value => _v; public override string ToString() => _v.ToString(); }
    public struct IfcLogical : IIfcValue { readonly bool? _v; public IfcLogical(bool? v) { _v = v; } public object Value => _v; public override string ToString() => _v?.ToString() ?? "unknown"; }

    /// <summary>Degrees, minutes, seconds and millionths of a second, as a list of integers.</summary>
    public struct IfcCompoundPlaneAngleMeasure : IIfcValue
    {
        readonly List<long> _v;
        public IfcCompoundPlaneAngleMeasure(List<long> v) { _v = v; }
        public object Value => _v;
        public override string ToString() => string.Join(",", _v ?? new List<long>());
    }
}
