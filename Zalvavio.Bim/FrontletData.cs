/*
 * Converts a JSON array of frontlet records into FrontletData objects. Scalars are read by
 * camelCase keys, and points come from three-element [x, y, z] arrays. Geometry and error lists
 * are optional per record.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Zalvavio.Bim
{
    public class FrontletData
    {
        public int AdjacentStreetLabel;
        public double Length;
        public double MidPointElevation;
        public double AdjacentStreetMidPointElevation;
        public Point3D MidPoint;
        public Point3D AdjacentStreetMidPoint;
        public double SlopeInDegrees;

        public List<Point3D> Geometry;
        public List<Error> Errors;

        public static List<FrontletData> FromJson(string frontletDataJson)
        {
            var frontletsData = new List<FrontletData>();
            // Empty input or the literal text "null" yields an empty list, never null.
            if (string.IsNullOrEmpty(frontletDataJson) || frontletDataJson == "null")
            {
                return frontletsData;
            }

            JArray frontletsArray = JsonConvert.DeserializeObject<JArray>(frontletDataJson);
            foreach (JToken frontlet in frontletsArray.Children())
            {
                FrontletData frontletData = new FrontletData
                {
                    AdjacentStreetLabel = frontlet.Value<int>("adjacentStreetLabel"),
                    Length = frontlet.Value<double>("length"),
                    MidPointElevation = frontlet.Value<double>("midPointElevation"),
                    AdjacentStreetMidPointElevation = frontlet.Value<double>("adjacentStreetMidPointElevation"),
                    SlopeInDegrees = frontlet.Value<double>("slopeInDegrees")
                };

                JToken midPoint = frontlet.SelectToken("midPoint");
                // midPoint and adjacentStreetMidPoint are required. If either key is absent,
                // SelectToken returns null and indexing it throws NullReferenceException. Only the
                // first three array elements are read.
                frontletData.MidPoint = new Point3D((double)midPoint[0], (double)midPoint[1], (double)midPoint[2]);
                JToken adjacentStreetMidPoint = frontlet.SelectToken("adjacentStreetMidPoint");
                frontletData.AdjacentStreetMidPoint = new Point3D((double)adjacentStreetMidPoint[0], (double)adjacentStreetMidPoint[1], (double)adjacentStreetMidPoint[2]);

                // Geometry is always set and is simply empty when the key is absent. Errors, by
                // contrast, stays null unless the record has an errors key.
                frontletData.Geometry = new List<Point3D>();
                JToken geometry = frontlet.SelectToken("geometry");
                if (geometry != null)
                {
                    foreach (JToken geometryItem in geometry)
                    {
                        frontletData.Geometry.Add(new Point3D((double)geometryItem[0], (double)geometryItem[1], (double)geometryItem[2]));
                    }
                }

                JToken errors = frontlet.SelectToken("errors");
                if (errors != null)
                {
                    frontletData.Errors = new List<Error>();
                    foreach (JToken error in errors)
                    {
                        // Each error is a two-element array [code, message]; for example, [3,
                        // "text"] gives ErrorCode 3 and ErrorMessage "text".
                        frontletData.Errors.Add(new Error { ErrorCode = (int)error[0], ErrorMessage = (string)error[1] });
                    }
                }

                frontletsData.Add(frontletData);
            }

            return frontletsData;
        }
    }
}
