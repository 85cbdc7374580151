// Stand-in for the xBIM toolkit's Xbim.Common: the model and entity contracts, the in-memory
// instance collection (with inverse relations derived from the relationship entities),
// transactions, express type metadata and model factors. Written from the program's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common.Geometry;
using Xbim.Common.Metadata;

namespace Xbim.Common
{
    public delegate void ReportProgressDelegate(int percentProgress, object userState);

    public enum ProjectUnits { SIUnitsUK }

    public interface IPersistEntity
    {
        int EntityLabel { get; }
        IModel Model { get; }
        ExpressType ExpressType { get; }
    }

    public interface IModel : IDisposable
    {
        IEntityCollection Instances { get; }
        IGeometryStore GeometryStore { get; }
        IModelFactors ModelFactors { get; }
        short UserDefinedId { get; set; }
    }

    public interface IModelFactors
    {
        double LengthToMetresConversionFactor { get; }
    }

    public class ModelFactors : IModelFactors
    {
        /// <summary>
        /// The factor stays at 1 unless set, whereas xBIM works it out from the project's length
        /// unit.
        /// </summary>
        public double LengthToMetresConversionFactor { get; set; } = 1;
    }

    public interface ITransaction : IDisposable
    {
        void Commit();
    }

    public interface IItemSet<T> : IList<T>
    {
        T First { get; }
    }

    public class ItemSet<T> : List<T>, IItemSet<T>
    {
        T IItemSet<T>.First => Count > 0 ? this[0] : default(T);
    }

    public interface IEntityCollection : IEnumerable<IPersistEntity>
    {
        long Count { get; }
        IPersistEntity this[int label] { get; }
        IEnumerable<T> OfType<T>();
        IEnumerable<T> Where<T>(Func<T, bool> condition);
        T New<T>() where T : class, IPersistEntity;
    }

    /// <summary>Base of every entity class: label, owning model and the inverse lookups.</summary>
    public abstract class PersistEntity : IPersistEntity
    {
        public int EntityLabel { get; internal set; }
        public IModel Model { get; internal set; }
        public ExpressType ExpressType => ExpressType.Of(GetType());
        /// <summary>The attribute values as read from a STEP file, kept to write back those the model does not hold.</summary>
        internal List<object> StepArguments { get; set; }

        /// <summary>Relations of type T that name this entity through <paramref name="targets"/>.</summary>
        protected IEnumerable<T> Inverse<T>(string role, Func<T, IEnumerable<IPersistEntity>> targets) where T : IPersistEntity
            => (Model?.Instances as EntityCollection)?.Inverse(role, targets)[this] ?? Enumerable.Empty<T>();

        protected static IEnumerable<IPersistEntity> One(IPersistEntity entity) => entity == null ? Enumerable.Empty<IPersistEntity>() : new[] { entity };

        public override string ToString() => $"#{EntityLabel}={ExpressType.ExpressNameUpper}";
    }

    public class EntityCollection : IEntityCollection
    {
        readonly IModel _model;
        readonly SortedDictionary<int, IPersistEntity> _entities = new SortedDictionary<int, IPersistEntity>();
        readonly Dictionary<string, object> _inverses = new Dictionary<string, object>();
        /// <summary>Instances read from a STEP file whose types have no class, as their text by label.</summary>
        internal readonly SortedDictionary<int, string> Unmodelled = new SortedDictionary<int, string>();

        public EntityCollection(IModel model) { _model = model; }

        public long Count => _entities.Count;
        public int NextLabel => _entities.Keys.Concat(Unmodelled.Keys).DefaultIfEmpty().Max() + 1;

        public IPersistEntity this[int label] => _entities.TryGetValue(label, out var e) ? e : null;

        public IEnumerable<T> OfType<T>() => _entities.Values.OfType<T>();
        public IEnumerable<T> Where<T>(Func<T, bool> condition) => OfType<T>().Where(condition);

        /// <summary>
        /// New needs no open transaction in this stub, while xBIM refuses to create an entity
        /// outside a running transaction.
        /// </summary>
        public T New<T>() where T : class, IPersistEntity => (T)(IPersistEntity)Add((PersistEntity)Activator.CreateInstance(typeof(T)), NextLabel);

        public PersistEntity Add(PersistEntity entity, int label)
        {
            entity.EntityLabel = label;
            entity.Model = _model;
            _entities[label] = entity;
            InvalidateInverses();
            return entity;
        }

        public void InvalidateInverses() { lock (_inverses) _inverses.Clear(); }

        public ILookup<IPersistEntity, T> Inverse<T>(string role, Func<T, IEnumerable<IPersistEntity>> targets)
        {
            lock (_inverses)
            {
                if (!_inverses.TryGetValue(role, out var lookup))
                    _inverses[role] = lookup = OfType<T>()
                        .SelectMany(r => (targets(r) ?? Enumerable.Empty<IPersistEntity>()).Where(t => t != null).Distinct().Select(t => new { t, r }))
                        .ToLookup(p => p.t, p => p.r);
                return (ILookup<IPersistEntity, T>)lookup;
            }
        }

        public IEnumerator<IPersistEntity> GetEnumerator() => _entities.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Xbim.Common.Metadata
{
    public class ExpressType
    {
        static readonly Dictionary<Type, ExpressType> Types = new Dictionary<Type, ExpressType>();

        public Type Type { get; private set; }
        public string Name => Type.Name;
        public string ExpressNameUpper => Type.Name.ToUpperInvariant();

        public static ExpressType Of(Type type)
        {
            lock (Types)
            {
                if (!Types.TryGetValue(type, out var result))
                    Types[type] = result = new ExpressType { Type = type };
                return result;
            }
        }

        public override string ToString() => Name;
    }
}

namespace Xbim.Common.Step21
{
    public enum IfcSchemaVersion { Unsupported, Ifc2X3, Ifc4 }
}

namespace Xbim.Common.Federation
{
    public interface IReferencedModel
    {
        IModel Model { get; }
    }
}
