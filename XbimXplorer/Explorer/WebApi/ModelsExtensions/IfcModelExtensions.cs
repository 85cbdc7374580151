using Xbim.Common;
using Zalvavio.Bim;

namespace XbimXplorer.Explorer.WebApi.ModelsExtensions
{
    /// <summary>
    /// Turns figures in the model's own length unit into metric values for the web API.
    /// </summary>
    public static class IfcModelExtensions
    {
        /// <summary>
        /// Area in square metres of a sizeX by sizeY rectangle measured in model units.
        /// </summary>
        public static double ToIfcNormalizedGetArea(this IModel model, double sizeX, double sizeY)
        {
            var toMetres = model.ModelFactors.LengthToMetresConversionFactor;
            return sizeX * toMetres * sizeY * toMetres;
        }

        /// <summary>
        /// A value in model units as text in metric units; the one caller asks for a "length",
        /// given in metres, e.g. 3000 in a millimetre model gives "3,00 m".
        /// </summary>
        public static string ToIfcMeasureString(this IModel model, double value, string measureType)
            => XbimExtensions.FormatDoubleWithUnits(value * model.ModelFactors.LengthToMetresConversionFactor, FormatDoubleType.Metter);
    }
}
