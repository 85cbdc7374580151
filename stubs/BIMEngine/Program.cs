// Stand-in for the maker's BIM engine, the separate program BIMEngine\BIMEngine.exe that Zalvavio.Bim's BimEngine
// starts with --remote-id=PIPE. It talks to BimEngine over the Atlas named pipe: sends OnReady, gets
// [command, ifcPath, logPath], reports each step (OnStepStart / OnStepFinish), writes BIMEngine.log into
// logPath and sends OnFinished with [true, json, terrainHeight] (GetFrontletData), [true, json]
// (GetPermeabilityData) or [false, message]. No zoning rules: the figures are read off the IFC file through
// the Xbim stand-in, from the products Zalvavio.Bim classifies (ABNT codes) and the meshes of their shapes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using Atlas.IPC;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xbim.Common.Geometry;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.ModelGeometry.Scene;
using Zalvavio.Bim;

namespace BIMEngine
{
    static class Program
    {
        static StreamReader _reader;
        static StreamWriter _writer;
        static StreamWriter _log;

        static void Main(string[] args)
        {
            string pipeId = args.First(a => a.StartsWith("--remote-id=")).Substring("--remote-id=".Length);
            using (var pipe = new NamedPipeClientStream(".", pipeId, PipeDirection.InOut))
            {
                pipe.Connect(10000);
                _reader = new StreamReader(pipe, new UTF8Encoding(false));
                _writer = new StreamWriter(pipe, new UTF8Encoding(false)) { AutoFlush = true };
                object[] work = Send("OnReady");
                using (_log = new StreamWriter(Path.Combine((string)work[2], "BIMEngine.log")))
                {
                    object[] finished;
                    try { finished = Run((string)work[0], (string)work[1]); }
                    catch (Exception e) { _log.WriteLine(e); finished = new object[] { false, e.Message }; }
                    _log.WriteLine("OnFinished " + JsonConvert.SerializeObject(finished));
                    Send("OnFinished", finished);
                }
            }
        }

        /// <summary>Sends one event line in Atlas's wire format and returns the Params of the reply line.</summary>
        static object[] Send(string eventName, params object[] eventParams)
        {
            IPCProtocol request = new IPCProtocol(CommandType.Event, eventName);
            request.AddParams(eventParams);
            _writer.WriteLine(request.ToJson());
            return (object[])IPCProtocol.FromJson(_reader.ReadLine()).Params;
        }

        static object[] Run(string command, string ifcPath)
        {
            using (IfcStore model = Step("Lendo " + ifcPath, () => { IfcStore m = IfcStore.Open(ifcPath); new Xbim3DModelContext(m).CreateContext(); return m; }))
            {
                if (command == "GetFrontletData")
                    return new object[] { true, Step("Testadas", () => Frontlets(model)).ToString(Formatting.None), TerrainHeight(model) };
                if (command == "GetPermeabilityData")
                    return new object[] { true, Step("Permeabilidade", () => Permeability(model)).ToString(Formatting.None) };
                return new object[] { false, "Comando desconhecido: " + command };
            }
        }

        static T Step<T>(string message, Func<T> work)
        {
            Send("OnStepStart", message);
            _log.WriteLine(message);
            Stopwatch timer = Stopwatch.StartNew();
            T result = work();
            Send("OnStepFinish", timer.Elapsed.TotalSeconds);
            _log.WriteLine($"{message}: {timer.Elapsed.TotalSeconds} s");
            return result;
        }

        /// <summary>One frontlet per product classified as a frontlet: its plan box at its base, against the nearest street.</summary>
        static JArray Frontlets(IfcStore model)
        {
            var streets = Products(model, new List<Classifications> { ABNTClassifications.StreetAlternativeAvenue }).Select(s => new { s.EntityLabel, Box = Box(model, s) }).Where(s => !s.Box.IsEmpty).ToList();
            var frontlets = new JArray();
            foreach (IIfcProduct product in Products(model, ABNTClassifications.Frontlets))
            {
                XbimRect3D box = Box(model, product);
                if (box.IsEmpty) { _log.WriteLine($"#{product.EntityLabel} sem geometria"); continue; }
                XbimPoint3D min = box.Min, max = box.Max, midPoint = Base(box);
                var street = streets.OrderBy(s => PlanDistance(Base(s.Box), midPoint)).FirstOrDefault();
                XbimPoint3D streetMidPoint = street == null ? midPoint : Base(street.Box);
                double distance = PlanDistance(streetMidPoint, midPoint);
                frontlets.Add(new JObject
                {
                    ["adjacentStreetLabel"] = street?.EntityLabel ?? 0,
                    ["length"] = Math.Max(box.SizeX, box.SizeY),
                    ["midPointElevation"] = midPoint.Z,
                    ["adjacentStreetMidPointElevation"] = streetMidPoint.Z,
                    ["slopeInDegrees"] = distance == 0 ? 0.0 : Math.Atan2(midPoint.Z - streetMidPoint.Z, distance) * 180 / Math.PI,
                    ["midPoint"] = Json(midPoint),
                    ["adjacentStreetMidPoint"] = Json(streetMidPoint),
                    ["geometry"] = new JArray(Json(min), Json(new XbimPoint3D(max.X, min.Y, min.Z)), Json(new XbimPoint3D(max.X, max.Y, min.Z)), Json(new XbimPoint3D(min.X, max.Y, min.Z))),
                    ["errors"] = new JArray()
                });
            }
            return frontlets;
        }

        /// <summary>The site's reference elevation, 0 when the file gives none.</summary>
        static double TerrainHeight(IfcStore model)
        {
            return model.Instances.OfType<IIfcSite>().Select(s => s.RefElevation).FirstOrDefault(e => e.HasValue) ?? 0.0;
        }

        /// <summary>
        /// Plan areas of the site and of the non-permeable products; the catchment percentage is the
        /// non-permeable share of the site, the tank volume that of the rainwater reservoirs, the
        /// permeable geometry the upward faces of the semi-permeable products.
        /// </summary>
        static JObject Permeability(IfcStore model)
        {
            List<XbimPoint3D> site = Triangles(model, model.Instances.OfType<IIfcSite>());
            List<XbimPoint3D> nonPermeable = Triangles(model, Products(model, ABNTClassifications.NonPermeableProducts));
            List<XbimPoint3D> permeable = Upward(Triangles(model, Products(model, ABNTClassifications.SemiPermeableProducts)));
            List<XbimPoint3D> reservoirs = Triangles(model, Products(model, new List<Classifications> { ABNTClassifications.RainwaterReservoir }));
            double siteArea = PlanArea(site), nonPermeableArea = PlanArea(nonPermeable);
            return new JObject
            {
                ["siteTotalArea"] = siteArea,
                ["siteNonPermeableArea"] = nonPermeableArea,
                ["sitePermeableArea"] = siteArea - nonPermeableArea,
                ["rainwaterCatchmentPercentage"] = siteArea == 0 ? 0.0 : nonPermeableArea / siteArea * 100,
                ["rainwaterTankVolume"] = Math.Abs(Enumerable.Range(0, reservoirs.Count / 3).Sum(t => Cross(reservoirs[3 * t], reservoirs[3 * t + 1], reservoirs[3 * t + 2]).DotProduct(reservoirs[3 * t] - new XbimPoint3D()) / 6)),
                ["sitePermeableAreaGeometry"] = new JObject { ["positions"] = new JArray(permeable.Select(Json)), ["indices"] = new JArray(Enumerable.Range(0, permeable.Count)) },
                ["errors"] = site.Count > 0 ? new JArray() : new JArray(new JArray(1, "Terreno sem geometria"))
            };
        }

        static List<IIfcProduct> Products(IfcStore model, List<Classifications> classifications)
        {
            return XbimExtensions.GetProductsByClassification(model, classifications.Select(c => c.Code).ToList());
        }

        /// <summary>The products' mesh triangles in world coordinates, three points each.</summary>
        static List<XbimPoint3D> Triangles(IfcStore model, IEnumerable<IIfcProduct> products)
        {
            IGeometryStoreReader reader = model.GeometryStore.BeginRead();
            return products.SelectMany(p => reader.ShapeInstancesOfEntity(p)).SelectMany(i =>
            {
                XbimShapeGeometry geometry = reader.ShapeGeometry(i.ShapeGeometryLabel);
                return geometry.Indices.Select(index => i.Transformation.Transform(geometry.Positions[index]));
            }).ToList();
        }

        static XbimRect3D Box(IfcStore model, IIfcProduct product) => XbimRect3D.FromPoints(Triangles(model, new[] { product }));
        static XbimPoint3D Base(XbimRect3D box) => new XbimPoint3D(box.X + box.SizeX / 2, box.Y + box.SizeY / 2, box.Z);
        static double PlanDistance(XbimPoint3D a, XbimPoint3D b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        static XbimVector3D Cross(XbimPoint3D a, XbimPoint3D b, XbimPoint3D c) => (b - a).CrossProduct(c - a);
        static List<XbimPoint3D> Upward(List<XbimPoint3D> t) => Enumerable.Range(0, t.Count / 3).Where(i => Cross(t[3 * i], t[3 * i + 1], t[3 * i + 2]).Z > 0).SelectMany(i => new[] { t[3 * i], t[3 * i + 1], t[3 * i + 2] }).ToList();
        static double PlanArea(List<XbimPoint3D> triangles) => Enumerable.Range(0, triangles.Count / 3).Sum(i => Math.Max(0, Cross(triangles[3 * i], triangles[3 * i + 1], triangles[3 * i + 2]).Z) / 2);
        static JArray Json(XbimPoint3D p) => new JArray(p.X, p.Y, p.Z);
    }
}
