using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
using System.IO;

namespace RALREVAN.Util
{
    /// <summary>
    /// Has a defined PostReadOrganize, so that the PostReadOrganize of any JSONs getting set externally can be called consistently.
    /// </summary>
    public abstract class JSON_Base
    {
        protected JSON_Base() { }
        /// <summary>
        /// Only public fields are walked, since GetMembers with no flags returns public members. A
        /// field that refers back to this object is skipped to avoid calling itself again.
        /// </summary>
        public virtual void PostReadOrganize()
        {
            foreach (var info in this.GetType().GetMembers())
            {
                if (info.MemberType == MemberTypes.Field)
                {
                    //Get object member.
                    FieldInfo fi = this.GetType().GetField(info.Name);
                    object obj = fi.GetValue(this);
                    if (obj != null && obj != (System.Object)this)
                        CallPostReadOrganizeOnAnyJSONMembers(obj);
                }
            }
        }
        private static void CallPostReadOrganizeOnAnyJSONMembers(object obj)
        {
            if (obj == null)
                return;
            // A JSON_BaseSimple that has disabled the base step is skipped entirely, so its own
            // override is not called from here either.
            if (obj is JSON_Base)
            {
                JSON_BaseSimple simple = (obj as JSON_BaseSimple);
                if (simple != null && !simple.m_callBasePostReadOrganize)//We aren't the base PostReadOrganize? Do nothing.
                    return;

                (obj as JSON_Base).PostReadOrganize();
            }
            else
            {
                Type t = obj.GetType();
                // Arrays and generic collections are walked element by element, recursing into
                // nested collections. Null elements are skipped.
                if (t.IsArray)
                {
                    var objArray = (Array)obj;
                    var elementEnumerator = objArray.GetEnumerator();
                    while (elementEnumerator.MoveNext()) { CallPostReadOrganizeOnAnyJSONMembers(elementEnumerator.Current); }
                }
                // Non-generic collections other than arrays, such as ArrayList, are not walked.
                if (t.IsGenericType)//Both generic lists and generic dictionaries land here.
                {
                    if (obj is IList)
                    {
                        var items = obj as IList;
                        foreach (System.Object innerObj in items)
                            CallPostReadOrganizeOnAnyJSONMembers(innerObj);
                    }
                    else if (obj is IDictionary)
                    {
                        var values = (obj as IDictionary).Values;
                        foreach (System.Object innerObj in values)
                            CallPostReadOrganizeOnAnyJSONMembers(innerObj);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Useful to make types into objects that can be directly serialized (and look cleaner, to boot). Function as if we were going from a JSON File to a class, but with fields instead of text.
    /// Deserialization isn't controlled by this base class -- that's still manually done.
    /// 
    /// But... any post-deserialization stuff for Lists or whatnot that refer to data in the parent ('grandparent'?) (EX: "ID" numbers that link to later items/fields?) can go on the defined function
    /// PostReadOrganize()
    /// 
    /// Use this PostReadOrganize, and just be sure to put any calls to base.PostReadOrganize() at the front of any PostReadOrganize functions of derived classes so that one works right.
    /// </summary>
    public abstract class JSON_BaseSimple : JSON_Base
    {
        public JSON_BaseSimple() { }

        public JSON_BaseSimple(bool callBasePostReadOrganize)
        {
            m_callBasePostReadOrganize = callBasePostReadOrganize;
        }

        /// <summary>
        /// Defaults to true, so the field walk runs unless it is turned off by the constructor or
        /// DisableBasePostReadOrganize.
        /// </summary>
        internal bool m_callBasePostReadOrganize = true;
        public void DisableBasePostReadOrganize()
        {
            m_callBasePostReadOrganize = false;
        }
        public override void PostReadOrganize()
        {
            if (m_callBasePostReadOrganize)
                base.PostReadOrganize();
        }

        public abstract void Deserialize(SimpleJSON.JSONNode pNode);
    }
}
