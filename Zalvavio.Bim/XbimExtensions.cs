/*
 * Static helpers that query an xBIM IfcStore for storeys, sites, groups and products, mostly by
 * asking ObjectRepository for classified elements and filtering them by IFC interface, plus number
 * and label formatting for display. ValidIFCFile combines the Has* checks, each of which scans
 * model.Instances. GetUnderGroundFloor builds on GetGroundFloor, and GetFrontLetExtensionReference
 * resolves each slab's storey through GetStoreyByProduct. GetStoreyResidence narrows the
 * model-wide residence type counts from GetCountResidenceTypes to one storey. The only shared
 * state is the default culture used by FormatDouble.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc2x3.ExternalReferenceResource;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.SharedBldgElements;
using Xbim.Ifc4.MeasureResource;
using System.Windows.Media.Media3D;
using Xbim.Ifc4.Kernel;

namespace Zalvavio.Bim
{
    public static class XbimExtensions
    {
        /// <summary>
        /// Used by FormatDouble when no culture is passed; it is public and static, so changing it
        /// changes every later default format.
        /// </summary>
        public static System.Globalization.CultureInfo _defaultCulture = System.Globalization.CultureInfo.GetCultureInfo("pt-BR");

        /// <summary>
        /// Find the Ifc storey classified as ground floor
        /// </summary>
        public static IIfcBuildingStorey GetGroundFloor(this IfcStore model)
        {
            // Casts the first element carrying the ground-floor classification code to a storey;
            // returns null when no element has that code.
            return (IIfcBuildingStorey)ObjectRepository.GetListElementByClassification(new List<string> { ABNTClassifications.GroundFloor.Code }, model).FirstOrDefault();
        }


        /// <summary>
        /// Find the Ifc storey classified as covering
        /// </summary>
        public static IIfcBuildingStorey GetTopFloor(IfcStore model)
        {
            return (IIfcBuildingStorey)ObjectRepository.GetListElementByClassification(new List<string> { ABNTClassifications.Covering.Code }, model).FirstOrDefault();
        }

        /// <summary>
        /// Find the Ifc storeys below the ground floor elevation
        /// </summary>
        public static List<IIfcBuildingStorey> GetUnderGroundFloor(IfcStore model)
        {
            var groundFloor = GetGroundFloor(model);

            // Uses a strict less-than, so the ground floor, storeys at its elevation and storeys
            // without an elevation are left out. Needs a classified ground floor with an elevation.
            return model.Instances.Where<IIfcBuildingStorey>(s => s.Elevation.HasValue && s.Elevation.Value < groundFloor.Elevation.Value).ToList();
        }

        public static bool ValidIFCFile(IfcStore model)
        {
            // True only when the model is non-null and has a project, a site, latitude and
            // longitude on its sites, and at least one storey.
            return model == null || !HasProject(model) || !HasSite(model) || !HasGeoLocation(model) || !HasBuildingStorey(model) ? false : true;
        }

        public static bool HasSite(IfcStore model)
        {
            var sites = model.Instances.OfType<IIfcSite>();


            if (sites.Any())
                return true;


            return false;
        }

        public static bool HasProject(IfcStore model)
        {
            var projects = model.Instances.OfType<IIfcProject>();


            if (projects.Any())
                return true;


            return false;
        }

        public static bool HasBuildingStorey(IfcStore model)
        {
            var buildingStorey = model.Instances.OfType<IIfcBuildingStorey>();


            if (buildingStorey.Count() > 0)
                return true;


            return false;
        }

        public static bool HasGeoLocation(IfcStore model)
        {

            var sites = model.Instances.OfType<IIfcSite>().ToList();
            // Latitude and longitude are counted separately, so a site with only a latitude and
            // another with only a longitude together pass.
            var latitude = sites.Where(w => w.RefLatitude.HasValue).Select(s => s.RefLatitude.Value).Count();
            var longitude = sites.Where(w => w.RefLongitude.HasValue).Select(s => s.RefLongitude.Value).Count();

            return HasSite(model) && latitude > 0 && longitude > 0;
        }
        public static void GetGeoLocation(IfcStore model, out double latitude, out double longitude)
        {

            var sites = from i in model.Instances
                        let site = i as IIfcSite
                        where site != null
                        select site;

            var local = from site in sites
                        let placement = (IIfcLocalPlacement)site.ObjectPlacement
                        select placement;

            // Only the first site's placement is read; the casts require a local placement with a
            // 3D axis placement.
            var axis = (IIfcAxis2Placement3D)local.FirstOrDefault().RelativePlacement;

            var point = axis?.Location as IIfcCartesianPoint;

            // The X and Y of the placement's location point are returned as latitude and
            // longitude; both become 0 when the location is not a Cartesian point.
            latitude = point?.X ?? 0;
            longitude = point?.Y ?? 0;

        }

        public static void GetDirection(IfcStore model, out double latitude, out double longitude)
        {
            var sites = from i in model.Instances
                        let site = i as IIfcSite
                        where site != null
                        select site;

            var local = from site in sites
                  let placement = (IIfcLocalPlacement)site.ObjectPlacement
                  select placement;

            // Same first-site placement as GetGeoLocation, but the X and Y come from its reference
            // direction; both are 0 when no direction is set.
            var axis = (IIfcAxis2Placement3D)local.FirstOrDefault().RelativePlacement;

            var direction = axis?.RefDirection as IIfcDirection;

            latitude = direction?.X ?? 0;
            longitude = direction?.Y ?? 0;
        }



        public static bool HasTrueNorth(IfcStore model)
        {
            var projects = from i in model.Instances
                           let project = i as IIfcProject
                           where project != null
                           select project;

            // Only the first representation context of each project is taken, and it is then cast
            // to a geometric context.
            var geoContext = from project in projects
                let context = project.RepresentationContexts
                select context.First;

            var designTrueNorth = from context in geoContext
                let geometricContext = (IIfcGeometricRepresentationContext)context
                select geometricContext.TrueNorth;

            // Only the first project's TrueNorth is checked; when it is missing the conditional
            // access yields null and the result is false.
            return HasProject(model) && designTrueNorth.FirstOrDefault()?.Dim.Value != null;
        }


        public static List<string[]> CalculateRealLocation(List<string[]> listPoints, double latitudeSite, double longitudeSite)
        {
            // Each point array is changed in place, with index 0 shifted by the site latitude and
            // index 1 by the longitude, parsed and written with the current culture. Example:
            // {"1.5","2"} with offsets 10 and 20 becomes {"11.5","22"} under a dot-decimal
            // culture. The same list instance is returned.
            if (listPoints.Count() > 0)
            {
                listPoints.ForEach(l =>
                {
                    l[0] = (Convert.ToDouble(l[0]) + latitudeSite).ToString();
                    l[1] = (Convert.ToDouble(l[1]) + longitudeSite).ToString();

                });
            }

            return listPoints;
        }

        public static string[] FormartStringForPoligon(string points)
        {
            // Drops the last character, turns parentheses into spaces and commas into semicolons,
            // then splits on newlines. Example: "(1,2)\n(3,4)\n" gives " 1;2 " and " 3;4 "; an
            // empty input makes Substring throw.
            points = points.Substring(0, points.Length - 1);
            points = points.Replace('(', ' ');
            points = points.Replace(')', ' ');
            points = points.Replace(',', ';');

            return points.Split('\n');
        }


        public static List<IIfcBuildingStorey> GetBuildingStoreyByClassification(Xbim.Ifc.IfcStore model, List<string> listClassification)
        {
            return ObjectRepository.GetListElementByClassification(listClassification, model).OfType<IIfcBuildingStorey>().ToList();
        }

        public static List<IIfcProduct> GetProductsByClassification(Xbim.Ifc.IfcStore model, string classification)
        {
            return GetProductsByClassification(model, new List<string> { classification });
        }

        public static List<IIfcProduct> GetProductsByClassification(Xbim.Ifc.IfcStore model, List<string> listClassification)
        {
            return ObjectRepository.GetListElementByClassification(listClassification, model).OfType<IIfcProduct>().ToList();
        }

        public static List<string> GetProductsAndClassificationsByClassification(Xbim.Ifc.IfcStore model, List<string> listClassification)
        {
            return ObjectRepository.GetListElementByClassification_ReturnClassification(listClassification, model);
        }

        public static string GetAddress(Xbim.Ifc.IfcStore model)
        {

            var building = model.Instances.OfType<IIfcBuilding>().FirstOrDefault();

            var address = building?.BuildingAddress;

            // Gives "Country - Town" from the first building's address, or an empty string when
            // there is no building or no address.
            return address == null ? string.Empty : ((string)address.Country.GetValueOrDefault() + " - " + (string)address.Town.GetValueOrDefault());
        }

        /// <summary>
        /// Get Space with a classification of Hall
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static IIfcSpace GetEnterHall(IfcStore model)
        {
            return ObjectRepository.GetListElementByClassification(new List<string>(){ABNTClassifications.AccessHallAndElevatorsHall.Code}, model).OfType<IIfcSpace>().FirstOrDefault();
        }

        public static IIfcBuildingStorey GetStoreyByProduct(IIfcProduct product)
        {

            // When the product decomposes some object, that aggregating parent is the container,
            // and SingleOrDefault expects at most one such relation; otherwise the spatial
            // container is used.
            var container = product?.Decomposes.Any() == true
            && product.Decomposes.Count() > 0
            && product.Decomposes.Any(de => (de.RelatingObject != null))
                ? product.Decomposes.Select(r => r.RelatingObject).SingleOrDefault()
                : product?.IsContainedIn;
                
            if (container == null) return null;

            // A container that is not itself a storey is climbed one more level through its own
            // spatial container; deeper nesting is not searched.
            return container as IIfcBuildingStorey ?? (IIfcBuildingStorey)((IIfcProduct)container).IsContainedIn;
        }

        public struct StoreyGroups
        {
            /// <summary>
            /// Label of the storey the groups were counted for; stays 0 when GetStoreyResidence
            /// gets a null storey.
            /// </summary>
            public int entityLabelStorey;
          
            public List<GroupStruct> listGroup;

            public StoreyGroups(int entityLabelStorey, List<GroupStruct> listGroup)
            {
                this.entityLabelStorey = entityLabelStorey;
                this.listGroup = listGroup;
            }
        }

        public struct GroupStruct
        {
            public string typeGroup;

            /// <summary>
            /// Groups of this type across the model in GetCountResidenceTypes, or products on the
            /// storey in GetStoreyResidence.
            /// </summary>
            public int countTypes;

            public List<IIfcGroup> typesInstances;

            public double areaType;

            public double builtAreaType;

            public GroupStruct(string typeGroup, int countTypes, List<IIfcGroup> typesInstances, double areaType, double builtAreaType)
            {
                this.typeGroup = typeGroup;
                this.countTypes = countTypes;
                this.typesInstances = typesInstances;
                this.areaType = areaType;
                this.builtAreaType = builtAreaType;
            }
        }

        public static List<GroupStruct> GetCountResidenceTypes(this IfcStore model, out int countResidence, out List<IIfcGroup> listGroupReturn)
        {
            var structReturn = new List<GroupStruct>();
            var listGroup = ObjectRepository.GetListElementByClassification(
                new List<string>()
                {
                    ABNTClassifications.Residence.Code
                }, model).OfType<IIfcGroup>().ToList();

            // countResidence counts every residence group, while the result holds one entry per
            // distinct ObjectType. Example: groups of types A, A and B give countResidence 3 and
            // entries {A, 2} and {B, 1}.
            countResidence = listGroup.Count();

            listGroup.ForEach(lg =>
            {
                GroupStruct groupStruct = new GroupStruct();

                // Matching is by the whole name, so "Apto" and "Apto 2Q" are two types.
                if (structReturn.Count() == 0 || (structReturn.Count() > 0 && structReturn.Where(s => (s.typeGroup == lg.ObjectType.Value)).Count() == 0))
                {
                    groupStruct.typeGroup = lg.ObjectType.Value.ToString();
                    groupStruct.countTypes = listGroup.Where(w => w.ObjectType.Value.ToString() == lg.ObjectType.Value).Count();
                    structReturn.Add(groupStruct);
                }
            });

            // The full group list is handed out so GetStoreyResidence can reuse it without a
            // second lookup.
            listGroupReturn =listGroup;

            return structReturn;
        }

        public static List<IIfcGroup> GetResidenceGroup(IfcStore model, out int countResidence)
        {
            var listGroup = ObjectRepository.GetListElementByClassification(
                new List<string>()
                {
                    ABNTClassifications.Residence.Code
                }, model).OfType<IIfcGroup>().ToList();

            countResidence = listGroup != null ? listGroup.Count() : 0;

            return listGroup;
        }

        /// <summary>
        /// GET THE TYPE OF RESIDENCE BY PERSPECTIVE OF GROUPS
        /// </summary>
        /// <param name="model"></param>
        /// <param name="storey"></param>
        /// <returns></returns>
        public static StoreyGroups GetStoreyResidence(IfcStore model, IIfcBuildingStorey storey)
        {
            List<IIfcGroup> listGroups;
            int countResidence;

            // The model-wide type list is built before the null check, so it runs even for a null
            // storey.
            var countTypes = GetCountResidenceTypes(model, out countResidence, out listGroups);

            var storeyStruct = new StoreyGroups();

            storeyStruct.listGroup = new List<GroupStruct>();

            if (storey == null) return storeyStruct;
           
            storeyStruct.entityLabelStorey = storey.EntityLabel;
           
            countTypes.ForEach(s =>
            {
                int countObjectsGroups = 0;
                GroupStruct grp = new GroupStruct();
                List<IIfcGroup> listGroupsByTypeByStorey = new List<IIfcGroup>();

                // For each type, that type's groups go to ObjectRepository.GetListWallByGroups,
                // and only returned products whose spatial container has this storey's label are
                // counted.
                ObjectRepository.GetListWallByGroups(listGroups.Where(l => l.ObjectType.Value.ToString() == s.typeGroup).ToList()).ForEach(p =>
                {
                    if (p.IsContainedIn.EntityLabel.Equals(storey.EntityLabel))
                    {
                        countObjectsGroups++;
                        // Only each matching product's first group assignment is recorded, so a
                        // group linked to several products on the storey appears once per product;
                        // types with no product here are left out below.
                        var relAssocaitedsWithProduct = (IIfcRelAssignsToGroup)p.HasAssignments.Where(x => x is IIfcRelAssignsToGroup).FirstOrDefault();

                        if (relAssocaitedsWithProduct != null)
                        {
                            listGroupsByTypeByStorey.Add(relAssocaitedsWithProduct.RelatingGroup);
                        }

                    }

                });

                grp.typeGroup = s.typeGroup;
                grp.countTypes = countObjectsGroups;
                grp.typesInstances = listGroupsByTypeByStorey;

                if (countObjectsGroups > 0)
                {
                    storeyStruct.listGroup.Add(grp);
                }

            });

            return storeyStruct;
        }

        public static int GetFrontLetExtensionReference(IIfcBuildingStorey groundFloor, List<IIfcProduct> slabs)
        {
            // Elevations are compared as absolute values, so storeys at -3 and +3 are equally far
            // from a ground floor at 0; a null ground floor, or one without elevation, counts as
            // 0.
            var differenceGroundFoor = Math.Abs((groundFloor?.Elevation.HasValue == true) ? Math.Abs(groundFloor.Elevation.Value) : 0);
            int idAux = 0;
            double valueAux = 0;

            for (int i = 0; i < slabs.Count(); i++)
            {
                var slabStorey = GetStoreyByProduct(slabs[i]);
                var storeyDifferenceGroundFloor = Math.Abs((slabStorey.Elevation.HasValue ? Math.Abs(slabStorey.Elevation.Value) : 0) - differenceGroundFoor);
                valueAux = i == 0 ? storeyDifferenceGroundFloor : valueAux;

                // The first slab seeds the minimum and later slabs replace it only when strictly
                // closer, so ties keep the earlier slab. Example: ground floor 0 and slab storeys
                // at 3.0 and -2.5 give differences 3.0 and 2.5, returning the second slab's label;
                // an empty list returns 0.
                if (storeyDifferenceGroundFloor < valueAux || i == 0)
                {
                    valueAux = storeyDifferenceGroundFloor;
                    idAux = slabs[i].EntityLabel;
                }
            }

            return idAux;
        }

        public static string FormatDouble(double value, System.Globalization.CultureInfo culture = null)
        {
            // "N" groups thousands and keeps two decimals; under the default pt-BR culture 1234.5
            // becomes "1.234,50".
            return string.Format(culture ?? _defaultCulture, "{0:N}", value);
        }

        public static string FormatDoubleWithUnits(this double value, FormatDoubleType format = FormatDoubleType.None)
        {
            var valueText = XbimExtensions.FormatDouble(value);

            // None and Index add no unit suffix.
            switch (format)
            {
                case FormatDoubleType.Metter:
                    valueText += " m";
                    break;

                case FormatDoubleType.MetterSquares:
                    valueText += " m²";
                    break;

                case FormatDoubleType.Volume:
                    valueText += " m³";
                    break;

            }

            return valueText;
        }

        public static string FormatUILabelText(this string value, bool keepRight = false)
        {
            if (value == null) return "";
            // With keepRight, "a:b:c" gives "b (c)" and any other part count gives the last part.
            // Without it, three parts give the middle one, a leading integer as in "12:Wall" gives
            // the last part, and otherwise the first part is kept, so "Wall:12" gives "Wall".
            var splitedValue = value.Split(':');

            if (splitedValue.Length != 0)
            {
                if (keepRight)
                    if (splitedValue.Length == 3) value = splitedValue[splitedValue.Length - 2] + " (" + splitedValue[splitedValue.Length - 1] + ")";
                    else value = splitedValue[splitedValue.Length - 1];
                else
                    if (splitedValue.Length == 3) value = splitedValue[1];
                else if (Int32.TryParse(splitedValue[0], out _)) value = splitedValue[splitedValue.Length - 1];
                else value = splitedValue[0];
            }
            return value;
        }

        public static IIfcBuildingStorey GetIfcObjectStorey(this IIfcProduct product)
        {
            // Takes the first aggregation whose parent is a storey; unlike GetStoreyByProduct it
            // ignores spatial containment.
            return product.Decomposes.Where(x => x.RelatingObject is IIfcBuildingStorey).FirstOrDefault().RelatingObject as IIfcBuildingStorey;
        }


        public static IEnumerable<IIfcProduct> GroupElementByTag(IModel model, IEnumerable<IIfcProduct> listProducts)
        {
            var listResult = new List<IIfcProduct>();

            
            // Non-element products are skipped; each element's results are appended in order
            // without removing duplicates.
            listProducts.OfType<IIfcElement>().ToList().ForEach(l =>
            {
                listResult.AddRange(ObjectRepository.GroupElementByTag(model, l));
            });

            return listResult.AsEnumerable();
        }
    }

    public enum FormatDoubleType
    {
        None,
        Metter,
        MetterSquares,
        Volume,
        Index,
    }
}
