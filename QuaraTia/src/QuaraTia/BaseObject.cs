using System;
using System.Reflection;
using System.Collections;

namespace QuaraTia
{
	/// <summary>
	/// Derived types need a public parameterless constructor, since Clone builds the copy with
	/// Activator.CreateInstance.
	/// </summary>
	public abstract class BaseObject:ICloneable	{
		#region ICloneable Members

		public object Clone()
		{
			object result=Activator.CreateInstance(this.GetType());
			
			// Only public instance fields are copied; private fields and properties keep whatever
			// the new instance's constructor sets.
			FieldInfo[] resultFields=result.GetType().GetFields();
			int i=0;
			// Fields are paired with resultFields by position; both arrays come from the same
			// runtime type, so the indexes line up.
			foreach(FieldInfo fldInfo in this.GetType().GetFields())
			{
				Type cloneType = fldInfo.FieldType.GetInterface("ICloneable",true);	
				// Cloneable non-null field values are cloned, other lists and dictionaries copied; others,
				// including nulls, are copied by reference.
				if (cloneType != null && fldInfo.GetValue(this) != null)
				{
					ICloneable obj=(ICloneable)fldInfo.GetValue(this);
					resultFields[i].SetValue(result,obj.Clone());
				}
				else if ((fldInfo.GetValue(this) is IList || fldInfo.GetValue(this) is IDictionary) && fldInfo.GetValue(this).GetType().GetConstructor(Type.EmptyTypes) != null)
				{
					// A list or dictionary that is not cloneable, such as a List<T> or a Dictionary<TKey,TValue>,
					// is copied into a new one of its type, whose items are then cloned below.
					object coll=Activator.CreateInstance(fldInfo.GetValue(this).GetType());
					if (coll is IList)
						foreach(object obj in (IList)fldInfo.GetValue(this))
							((IList)coll).Add(obj);
					else
						foreach(DictionaryEntry dEntry in (IDictionary)fldInfo.GetValue(this))
							((IDictionary)coll)[dEntry.Key]=dEntry.Value;
					resultFields[i].SetValue(result,coll);
				}
				else
				{
					resultFields[i].SetValue(result,fldInfo.GetValue(this));
				}
   
				// A field that is both cloned or copied and enumerable, such as an ArrayList or a List<T>, is then
				// also walked as a collection below, unless the copy holds the source's own (a string, a ReadOnlyCollection<T>).
				cloneType = fldInfo.FieldType.GetInterface("IEnumerable",true);	
				if (cloneType != null && fldInfo.GetValue(this) != null && resultFields[i].GetValue(result) != fldInfo.GetValue(this))
				{

					IEnumerable collObj=(IEnumerable)fldInfo.GetValue(this);
					
					Type writeType = resultFields[i].FieldType.GetInterface("IList",true);
					Type dicType = resultFields[i].FieldType.GetInterface("IDictionary",true);
					int iCount=0;
					if(writeType!=null)
					{
						// Items are written into the collection already assigned to the copy's
						// field, so it must hold at least as many slots as the source or the index
						// write throws.
						IList resultColl=(IList)resultFields[i].GetValue(result);
						foreach(object obj in collObj)
						{
							cloneType = obj == null ? null : obj.GetType().GetInterface("ICloneable",true);	
							// Null and non-cloneable items are skipped but still advance iCount, keeping
							// positions aligned.
							if (cloneType!= null)
							{
								ICloneable item=(ICloneable)obj;
								resultColl[iCount]=item.Clone();
							}
							iCount++;
						}
					}
					else if(dicType!=null)
					{
						IDictionary resultColl=(IDictionary)resultFields[i].GetValue(result);
						iCount=0;
						// Entries are written by key, adding or replacing them in the copy's
						// dictionary; non-cloneable values are left as they are there.
						foreach(DictionaryEntry dEntry in (IDictionary)collObj)
						{
							cloneType = dEntry.Value == null ? null : dEntry.Value.GetType().GetInterface("ICloneable",true);	
							if (cloneType!= null)
							{
								ICloneable item=(ICloneable)dEntry.Value;
								resultColl[dEntry.Key]=item.Clone();;
							}
							iCount++;
						}
					}
				}
				i++;
			}
			return result;

		}

		#endregion

		protected BaseObject()
		{
		}
	}
}
