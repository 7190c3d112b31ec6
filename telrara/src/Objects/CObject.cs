/*
 * Abstract base for model objects: each has a GUID id, a name, a parent link with its ID, an
 * ordered child list and a dictionary of named properties bound to its fields. initialize must run
 * before anything that touches children or properties, because the constructor leaves both
 * collections null; initialize also adds the Name and NumericID properties. The tree stays
 * consistent through setParent, which updates both the old and the new parent's child lists. After
 * loading, restorePointers rebuilds the parent and link properties from stored IDs, and Clone
 * copies a subtree by asking the message bus for new objects of the same class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using telrara.Buses;
using telrara.Common;
using telrara.Executors;
using telrara.Info;
using telrara.Model;

namespace telrara.Objects
{
	public abstract class CObject:IObject
	{
		/// <summary>
		/// Set to a new GUID by initialize. setId can replace it, for example with a loaded ID.
		/// </summary>
		private string _id = string.Empty;
		protected string _name = string.Empty;
		protected IObject _parent = null;
		/// <summary>
		/// Kept apart from _parent so that an object read from storage can hold its parent's ID
		/// until restorePointers finds the parent object.
		/// </summary>
		private string _parentId = string.Empty;
		private List<IObject> _childs;
		private Dictionary<string, IProperty> _properties;
		protected IModel _model;
		protected bool _isNameIndexEnabled = false;

		private bool _isCanBeDeleted = true;
		private bool _isCanBeDeletedByUser = true;
		private bool _isChangeNotificationEnabled = true;
	    /// <summary>
	    /// -1 until assigned through NumericID.
	    /// </summary>
	    protected int _numericID = -1;
		protected bool _isUseNumericID = false;
		protected bool _isInEditMode = false;

		public CObject()
		{
		}

		public abstract string getDefaultName();

		public abstract bool isCreatable();

		public virtual void initialize()
		{
			// Each call makes a new ID and fresh, empty collections, so calling initialize again
			// drops all children and properties.
			_id = Guid.NewGuid().ToString();

			_childs = new List<IObject>();
			_properties = new Dictionary<string, IProperty>();
			// getName reads _name directly while setName goes through this property, which is
			// given the field name "_name".
			CStringProperty name=new CStringProperty ("Name", this, "_name");
			name.Category = "00_Identification";
			name.DisplayName = "Name";
			name.IsReadOnlyIfFileLocked = true;
			// addProperty uses Dictionary.Add, so a subclass that adds another property named Name
			// or NumericID after this throws ArgumentException.
			addProperty (name);
			CIntProperty numericId=new CIntProperty ("NumericID", this, "_numericID");
			numericId.Category = "00_Identification";
			numericId.DisplayName = "NumericID";
			numericId.IsVisible = false;
			addProperty (numericId);


		}

		public virtual string getName()
		{
			return _name;
		}

		public void setName(string name)
		{
			setPropertyValue ("Name", name);
		}

		public string getId()
		{
			return _id;
		}

		public void setId(string id)
		{
			_id = id;
		}

		public IObject getParent()
		{
			return _parent;
		}

		/// <summary>
		/// Detaches from the old parent, attaches to the new one and records its ID, then calls
		/// afterSetParent. Setting the same parent again returns early without the hook. Moving
		/// from A to B removes the object from A's children and adds it to B's; null detaches it
		/// and clears the parent ID.
		/// </summary>
		public void setParent(IObject parent)
		{
			if (_parent == parent)
			{
				return;
			}
			if (_parent != null)
			{
				_parent.removeChild(this);
			}
			_parent = parent;
			if(_parent!=null)
			{
				_parent.addChild(this);
				_parentId = _parent.getId();
			}
			else
			{
				_parentId = string.Empty;
			}

			afterSetParent();


		}

		/// <summary>
		/// Stores the ID only. _parent stays as it is until restorePointers or setParent runs.
		/// </summary>
		public void setParentId(string parentId)
		{
			_parentId = parentId;
		}

		public string getParentId()
		{
			return _parentId;
		}

		/// <summary>
		/// Ignores null and a child already present. It does not set the child's parent, so use
		/// setParent to keep both sides in step.
		/// </summary>
		public void addChild(IObject child)
		{
			if (child == null)
			{
				return;
			}
			if (_childs.Contains(child))
			{
				return;
			}
			_childs.Add(child);
		}

		public void removeChild(IObject child)
		{
			if (child == null)
			{
				return;
			}

			if(!_childs.Contains(child))
			{
				return;
			}
			_childs.Remove(child);
		}

		/// <summary>
		/// Returns default(T) when no property has that name or its value type is not exactly T. So
		/// getPropertyValue&lt;long&gt;("NumericID") gives 0, because that property holds an int.
		/// </summary>
		public T getPropertyValue<T>(string propertyName)
		{
			CProperty<T> property = getProperty (propertyName) as CProperty<T>;
			if(property == null)
			{
				return default(T);
			}
			return property.getValue();
		}


		/// <summary>
		/// Unknown names are ignored without any report.
		/// </summary>
		public void setPropertyValue(string propertyName, object value)
		{
			IProperty property = getProperty(propertyName);
			if (property == null)
			{
				return;
			}
			property.setValue (value);
		}

		public void setPropertyVisible(string propertyName, bool isVisible)
		{
			IProperty property = getProperty(propertyName);
			if (property == null)
			{
				return;
			}
			property.IsVisible = isVisible;
		}

		public void setPropertyReadOnly(string propertyName, bool isReadOnly)
		{
			IProperty property = getProperty(propertyName);
			if (property == null)
			{
				return;
			}
			property.IsReadOnly = isReadOnly;
		}

		public virtual IObject castToParent(IObject obj)
		{
			return null;
		}

		/// <summary>
		/// Checks this object first, then walks up the parents, returning the nearest object of
		/// type T, or null past the root.
		/// </summary>
		public IObject getObject<T>()
		{
			if(this is T)
			{
				return this;
			}
			if(_parent!=null)
			{
				return _parent.getObject<T> ();
			}
			return null;
		}

		public virtual T getObjectCast<T>()
		{
			IObject iObject = getObject<T>();
			if(iObject is T)
			{
				return (T)iObject;
			}
			return default(T);
		}

		public IProperty getProperty(string propertyName)
		{
			if (!_properties.ContainsKey(propertyName))
			{
				return null;
			}
			return _properties[propertyName];
		}

		/// <summary>
		/// There is no break, so with several matches the last one the dictionary enumerates wins.
		/// </summary>
		public T getProperty<T>()
		{
			T resultProperty=default(T);
			foreach(IProperty property in _properties.Values)
			{
				if(property is T)
				{
					resultProperty = (T)property;
				}
			}
			return resultProperty;
		}

		/// <summary>
		/// Returns null rather than an empty array when nothing matches.
		/// </summary>
		public T[] getProperties<T>()
		{
			List<T> properties=null;
			foreach(IProperty property in _properties.Values)
			{
				if(property is T)
				{
					if(properties==null)
					{
						properties=new List<T>();
					}
					properties.Add((T)property);
				}
			}
			if(properties==null)
			{
				return null;
			}
			return properties.ToArray();

		}

		protected void addProperty(IProperty property)
		{
			if(property==null)
			{
				return;
			}
			_properties.Add (property.Name, property);
		}

		public IProperty[] getProperties()
		{
			return _properties.Values.ToArray<IProperty> ();
		}

		/// <summary>
		/// Appends descendants depth-first, each child before its own children. This object is not
		/// included, and the list is not cleared first.
		/// </summary>
		public void getAllChilds(List<IObject> objects)
		{
			if(objects==null)
			{
				return ;
			}
			for (int i = 0; i < _childs.Count; i++)
			{
				IObject childObject = _childs[i];
				if(childObject!=null)
				{
					objects.Add (childObject);
					childObject.getAllChilds (objects);
				}
			}
		}

		/// <summary>
		/// The predicate only filters what is added; the walk still descends into the children of
		/// objects it rejects.
		/// </summary>
		public void getAllChilds(List<IObject> objects, Func<IObject, bool> predicate)
		{
			if(objects==null)
			{
				return ;
			}
			for (int i = 0; i < _childs.Count; i++)
			{
				IObject childObject = _childs[i];
				if(childObject!=null)
				{
					if(predicate(childObject))
					{
						objects.Add (childObject);
					}
					childObject.getAllChilds (objects,predicate);
				}
			}
		}

		public void getAllChildsCast<T>(List<T> objects)
		{
			if(objects==null)
			{
				return ;
			}
			for (int i = 0; i < _childs.Count; i++)
			{
				IObject childObject = _childs[i];
				if(childObject!=null)
				{
					if(childObject is T)
					{
						objects.Add ((T)childObject);
					}
					childObject.getAllChildsCast<T>(objects);
				}
			}
		}

		/// <summary>
		/// A null predicate returns at once with nothing added.
		/// </summary>
		public void getAllChildsCast<T>(List<T> objects, Func<T, bool> predicate)
		{
			if(objects==null)
			{
				return ;
			}
			if(predicate==null)
			{
				return;
			}
			for (int i = 0; i < _childs.Count; i++)
			{
				IObject childObject = _childs[i];
				if(childObject!=null)
				{
					if(childObject is T && predicate((T)childObject))
					{
						objects.Add ((T)childObject);
					}
					childObject.getAllChildsCast<T>(objects,predicate);
				}
			}
		}

		/// <summary>
		/// Depth-first: a child of type T is returned at once; otherwise that child's whole subtree
		/// is searched before the next sibling. Returns null when nothing matches.
		/// </summary>
		public IObject getChild<T>()
		{
			IObject findedChild = null;

			for (int i = 0; i < _childs.Count; i++)
			{
				IObject childObject = _childs[i];
				if(childObject!=null)
				{
					if(childObject is T)
					{
						findedChild = childObject;
						break;
					}
					findedChild = childObject.getChild<T>();
					if(findedChild!=null)
					{
						break;
					}
				}
			}
			return findedChild;
		}

		public T getChildCast<T>()
		{
			IObject findedChild = getChild<T>();
			if(findedChild is T)
			{
				return (T)findedChild;
			}
			return default(T);
		}
			
		public T getChildCast<T>(Func<T, bool> predicate)
		{
			T foundedChild = default(T);

			for (int i = 0; i < _childs.Count; i++)
			{
				IObject childObject = _childs[i];
				if(childObject!=null)
				{
					if((childObject is T) && predicate((T)childObject))
					{
						foundedChild = (T)childObject;
						break;
					}
					foundedChild = childObject.getChildCast<T>(predicate);
					if(foundedChild != null)
					{
						break;
					}
				}
			}
			return foundedChild;
		}

		/// <summary>
		/// Looks only at direct children, not deeper descendants, and returns an empty list when
		/// none match.
		/// </summary>
		public List<T> getChildsCast<T>()
		{
			List<T> resultList = new List<T>();
			for (int i = 0; i < _childs.Count; i++)
			{
				IObject childObject = _childs[i];
				if(childObject is T)
				{
					resultList.Add ((T)childObject);
				}
			}
			return resultList;
		}

		public bool isCanBeDeleted()
		{
			return _isCanBeDeleted;
		}

		protected void setCanBeDeleted(bool isCanBeDeleted)
		{
			_isCanBeDeleted = isCanBeDeleted;
		}

		public bool isCanBeDeletedByUser()
		{
			return _isCanBeDeletedByUser;
		}

		protected void setCanBeDeletedByUser(bool isCanBeDeleted)
		{
			_isCanBeDeletedByUser = isCanBeDeleted;
		}

		/// <summary>
		/// getObjectByIdFunc maps an ID to an object. The parent is set from _parentId even when
		/// that resolves to null, which leaves the object, or makes it, parentless. Then each link
		/// property that is still empty and whose last parsed ID is not blank gets that object if
		/// it resolves. Links already set are left alone.
		/// </summary>
		public virtual void restorePointers(Func<string, IObject> getObjectByIdFunc)
		{
			if(getObjectByIdFunc==null)
			{
				return;
			}
            IObject parentObject = getObjectByIdFunc(_parentId);
			setParent (parentObject);
			foreach(KeyValuePair<string,IProperty> keyAndProperty in _properties)
			{
				CLinkProperty linkProperty = keyAndProperty.Value as CLinkProperty;
				if(linkProperty!=null && linkProperty.getValue()==null)
				{
					string linkObjectID = linkProperty.LastParsedValueObjectID;
					if(!string.IsNullOrWhiteSpace(linkObjectID))
					{
						IObject linkedObject = getObjectByIdFunc (linkObjectID);
						if(linkedObject!=null)
						{
							linkProperty.setValue (linkedObject);
						}
					}
				}
			}
		}

		public virtual void afterLoad()
		{
		}

		public virtual void beforeRemove(List<IObject> removingObjects)
		{

		}

		/// <summary>
		/// Clones this object through cloneSelf, then clones each child recursively and attaches
		/// each copy to the new object with setParent. The whole subtree is copied, in the same
		/// child order.
		/// </summary>
		public virtual object Clone()
		{
			object currentClonedObject = cloneSelf();
			IObject currentClonedIObject = currentClonedObject as IObject;
			for (int i = 0; i < _childs.Count; i++)
			{
				IObject childObject = _childs[i];
				if(childObject!=null)
				{
					IObject childClonedObject = childObject.Clone () as IObject;
					childClonedObject.setParent (currentClonedIObject);
				}
			}

            return currentClonedIObject;
		}

		/// <summary>
		/// Sends a CREATE_OBJECT query naming this object's class and takes the reply's "Object"
		/// parameter. Only the type is reproduced here, not property values. The copy records this
		/// object as its ClonePrototypeObject.
		/// </summary>
		public virtual object cloneSelf()
		{

            CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT);

            query.setParameter("ClassName", this.GetType().Name);
            MessageBus.sendQuery(query);
            IObject currentClonedIObject = query.getParameter<IObject>("Object");
			currentClonedIObject.ClonePrototypeObject=this;
			return currentClonedIObject;

		}

		/// <summary>
		/// The base version only passes the call down to every non-null child.
		/// </summary>
		public virtual void replaceClonePrototypeLinks()
		{
			for (int i = 0; i < _childs.Count; i++)
			{
				IObject childObject = _childs[i];
				if(childObject!=null)
				{
					childObject.replaceClonePrototypeLinks ();
				}
			}
		}
		public virtual bool isDefaultSelectedObject()
		{
			return false;
		}

		public virtual void afterSetParent()
		{

		}

		public int getChildCount()
		{
			return _childs.Count;
		}

		/// <summary>
		/// Sorts the child list in place. A null comparison is ignored.
		/// </summary>
		public void sortChild(Comparison<IObject> comparition)
		{
			if(comparition==null)
			{
				return;
			}
			_childs.Sort (comparition);
		}

        /// <summary>
        /// By default every property is serializable; subclasses can override this.
        /// </summary>
        public virtual bool isPropertySerializable(IProperty property)
        {
            return true;
        }

        public bool IsChangeNotificationEnabled
        {
            get
            {
                return _isChangeNotificationEnabled;
            }
            set
            {
                _isChangeNotificationEnabled = value;
            }
        }

        public IModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
            }
        }

		public bool IsNameIndexEnabled
		{
			get
			{
				return _isNameIndexEnabled;
			}
			set
			{
				_isNameIndexEnabled = value;
			}
		}

		public IObject ClonePrototypeObject{get;set;}

        public int NumericID
        {
            get
            {
                return _numericID;
            }
            set
            {
                // Sets the field, then the NumericID property, which is bound to the same field,
                // so both paths agree.
                _numericID = value;
                setPropertyValue("NumericID", value);
            }
        }

        public bool IsUseNumericID
        {
            get
            {
                return _isUseNumericID;
            }
            set
            {
                _isUseNumericID = value;
            }
        }

		public bool IsInEditMode
		{
			get
			{
				return _isInEditMode;
			}
			set
			{
				// onChangeEditMode runs on every set, even when the value does not change.
				_isInEditMode = value;
				onChangeEditMode ();
			}
		}
		public virtual bool isVisible()
		{
			return true;
		}

		/// <summary>
		/// Defaults to the object's own ID.
		/// </summary>
		public virtual string getDataSourceID()
		{
			return getId ();
		}
		public virtual void onChangeEditMode()
		{

		} 

	}
}
