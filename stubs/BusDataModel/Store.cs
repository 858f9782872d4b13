// Stand-in for the host tool's bus data model: a plain in-memory store. The caller builds a data
// set of elements (entity type name such as "BusCfgOutPort" or "KMatrixChannel", id, values by
// name, parent-to-child links); entities, data accessors and relations answer from it.
using System.Collections.Generic;
using System.Linq;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces;
using torneTec.Bus.Common.BusDataAccessSupporter.Interfaces.FlexRayDataModel;
using torneTec.Bus.Common.BusDataAccessSupporterBase.Interfaces.Common;
using torneTec.Common.Foundation.BasicDataStructureInterfaces;

namespace torneTec.Common.Foundation.BasicDataStructures
{
    public class Element : IObjectBase
    {
        public Element(string entityTypeName, string id)
        {
            Values = new Dictionary<string, object> { { "Id", id }, { "EntityTypeName", entityTypeName } };
        }

        public IDictionary<string, object> Values { get; }
        public IList<Element> Children { get; } = new List<Element>();
        public IList<Element> Parents { get; } = new List<Element>();
        public string EntityTypeName => (string)Values["EntityTypeName"];

        public Element Set(string name, object value)
        {
            Values[name] = value;
            return this;
        }
    }

    /// <summary>
    /// Holds the elements of both models; hands out the K-matrix and the bus configuration view.
    /// </summary>
    public class BusDataStore : IBusDataAccessSupporter
    {
        public IList<Element> Elements { get; } = new List<Element>();

        public BusDataStore FlexRayDataModel => this;

        /// <summary>
        /// Adds an element as a child of each of the given parents.
        /// </summary>
        public Element Add(string entityTypeName, string id, params Element[] parents)
        {
            Element element = new Element(entityTypeName, id);
            Elements.Add(element);
            foreach (Element parent in parents)
            {
                parent.Children.Add(element);
                element.Parents.Add(parent);
            }
            return element;
        }

        public IKMatrixData KMatrixData() => new KMatrixModel(this);

        public IBusCfgData BusCfgData() => new BusCfgModel(this);
    }

    /// <summary>
    /// Handles the elements of the given entity types of one model, or with none given, every
    /// element of the model.
    /// </summary>
    public abstract class Entity : IAbstractBusEntity
    {
        private readonly BusDataStore m_Store;
        private readonly string m_Model;
        private readonly string[] m_TypeNames;

        protected Entity(BusDataStore store, string model, string[] types)
        {
            m_Store = store;
            m_Model = model;
            m_TypeNames = types.Select(type => model + type).ToArray();
        }

        public IEnumerable<IObjectBase> TopNodes => m_Store.Elements.Where(CanHandleEntity);

        public bool CanHandleEntity(IObjectBase element)
        {
            Element e = element as Element;
            return e != null && (m_TypeNames.Length == 0 ? e.EntityTypeName.StartsWith(m_Model) : m_TypeNames.Contains(e.EntityTypeName));
        }

        public IObjectBase GetEntity(string id) => TopNodes.FirstOrDefault(e => id.Equals(((Element)e).Values["Id"]));
    }

    /// <summary>
    /// Reads the value stored under its name; null where none is.
    /// </summary>
    public class DataAccessor<T> : IDataAccessor<T>
    {
        private readonly string m_Name;

        public DataAccessor(string name)
        {
            m_Name = name;
        }

        public T GetValue(IObjectBase element)
        {
            object value;
            return ((Element)element).Values.TryGetValue(m_Name, out value) ? (T)value : default(T);
        }
    }

    /// <summary>
    /// The children (or, for an IsChildOf relation, the parents) of an element that are of the
    /// given entity types.
    /// </summary>
    public class Relation : IRelationAccessor
    {
        private readonly bool m_ToChildren;
        private readonly string[] m_TypeNames;

        public Relation(bool toChildren, params string[] typeNames)
        {
            m_ToChildren = toChildren;
            m_TypeNames = typeNames;
        }

        public IEnumerable<IObjectBase> Children(IObjectBase element)
        {
            Element e = (Element)element;
            return (m_ToChildren ? e.Children : e.Parents).Where(linked => m_TypeNames.Contains(linked.EntityTypeName));
        }
    }
}
