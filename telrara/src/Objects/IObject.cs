/*
 * Declares the contract for an object in a tree of objects, with a string id, an optional numeric
 * id, a name, one parent and child objects. The parent link can be set either as an object
 * reference or as a parent id string. Values are reached through named properties typed as
 * IProperty, and the object belongs to an IModel. Copies come from ICloneable, cloneSelf and a
 * ClonePrototypeObject link.
 */
using System;
using System.Collections.Generic;
using telrara.Model;
using telrara.Utils;
using telrara.Objects;

namespace telrara.Objects
{
	public interface IObject : ICloneable
	{
		void initialize();

		bool isCreatable();

		string getDefaultName();

		string getName();

		void setName(string name);
        bool IsChangeNotificationEnabled { get; set; }
        IModel Model { get; set; }
        bool IsNameIndexEnabled { get; set; }
        IObject ClonePrototypeObject { get; set; }
        int NumericID { get; set; }
        bool IsUseNumericID { get; set; }
        bool IsInEditMode { get; set; }

        string getId();

		void setId(string id);

		IObject getParent();

		/// <summary>
		/// The parent can be given as an id string here or as a reference through setParent.
		/// </summary>
		void setParentId(string parentId);

		string getParentId();

		void setParent(IObject parent);

		void addChild(IObject child);

		void removeChild(IObject child);

		T getPropertyValue<T>(string propertyName);

		IProperty getProperty(string propertyName);

		T getProperty<T>();

		T[] getProperties<T>();

		void setPropertyValue(string propertyName, object value);

		IProperty[] getProperties();

		IObject castToParent(IObject obj);

		IObject getObject<T>();

		T getObjectCast<T>();

		/// <summary>
		/// These overloads fill a list the caller supplies instead of returning a new one; the
		/// predicate overload adds a filter.
		/// </summary>
		void getAllChilds(List<IObject> objects);

		void getAllChilds(List<IObject> objects, Func<IObject, bool> predicate);

		void getAllChildsCast<T>(List<T> objects);

		void getAllChildsCast<T>(List<T> objects, Func<T, bool> predicate);

		IObject getChild<T>();

		T getChildCast<T>();

		T getChildCast<T>(Func<T, bool> predicate);

		bool isCanBeDeleted();

		bool isCanBeDeletedByUser();

		/// <summary>
		/// Receives a lookup that maps an id string to an object.
		/// </summary>
		void restorePointers(Func<string, IObject> getObjectByIdFunc);

		void afterLoad();

		/// <summary>
		/// Receives the whole list of objects being removed, not only this one.
		/// </summary>
		void beforeRemove(List<IObject> removingObjects);

		object cloneSelf();

		void replaceClonePrototypeLinks();

		bool isDefaultSelectedObject();

		void afterSetParent();

		int getChildCount();

		List<T> getChildsCast<T>();

		void sortChild(Comparison<IObject> comparition);

		bool isPropertySerializable(IProperty property);

		bool isVisible();

		string getDataSourceID();

		void onChangeEditMode();
	}
}
