using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

// Helper classes for MethodInvoker
namespace TeltaTro.MelsaNex.Interop
{
    // base class for all MethodInvoker argument classifications
    [ComVisible(true),
    Guid("E8F87A08-078F-494A-8344-6E0169CE9316")]
    internal abstract class Arg : MarshalByRefObject
    {
        /// <summary>
        /// Set for arguments whose value is written back from the invoked method's parameter array
        /// after the call.
        /// </summary>
        private bool m_byRef;

        /// <summary>
        /// True only on copies made by the StructArg and ArrayArg copy constructors.
        /// StructArg.GetObject uses it to tell a host-supplied instance from a managed copy.
        /// </summary>
        protected bool m_bCreatedInManaged;

        public bool ByRef
        {
            get
            {
                return m_byRef;
            }
            set
            {
                m_byRef = value;
            }
        }

        private MBParamType m_paramType;

        public MBParamType ParamType
        {
            get
            {
                return m_paramType;
            }
            set
            {
                m_paramType = value;
            }
        }

        public abstract object GetObject(Type t);

        /// <summary>
        /// Decides whether a host argument kind fits a parameter's full type name. Array takes
        /// precedence over by-ref: Integer with isArray gives System.Int32[], and with only isByRef
        /// it gives System.Int32&amp;. StringFixed matches System.String just as String does.
        /// </summary>
        public static bool ParamTypeMatchesTypeString(MBParamType pt, Boolean isArray, bool isByRef, string typeString)
        {
            // check atomic types for a match
            string firstTypeToCheckAgainst = null;

            switch (pt)
            {
                case MBParamType.Float:
                    firstTypeToCheckAgainst = "System.Double";
                    break;
                case MBParamType.Integer:
                    firstTypeToCheckAgainst = "System.Int32";
                    break;
                case MBParamType.Logical:
                    firstTypeToCheckAgainst = "System.Boolean";
                    break;
                case MBParamType.SmallInt:
                    firstTypeToCheckAgainst = "System.Int16";
                    break;
                case MBParamType.String:
                case MBParamType.StringFixed:
                    firstTypeToCheckAgainst = "System.String";
                    break;
                case MBParamType.SingleParam:
                    firstTypeToCheckAgainst = "System.Single";
                    break;
                case MBParamType.IntPtrParam:
                    firstTypeToCheckAgainst = "System.IntPtr";
                    break;
                case MBParamType.LargeIntParam:
                    firstTypeToCheckAgainst = "System.Int64";
                    break;
                case MBParamType.VariantParam:
                    firstTypeToCheckAgainst = "System.Object";
                    break;
            }
            if (!String.IsNullOrEmpty(firstTypeToCheckAgainst))
            {
                if (isArray)
                {
                    firstTypeToCheckAgainst += "[]";
                }
                else if (isByRef)
                {
                    firstTypeToCheckAgainst += "&";
                }

                if (firstTypeToCheckAgainst.Equals(typeString))
                {
                    return true;
                }
            }

            // struct type 
            if (pt == MBParamType.Struct)
            {
                
                // if we have an array of structs then the parameter type
                // should not match one of the plain arrays (ex., int[])
                if (isArray)
                {
                    // Struct is the fallback. Any type name other than the five plain arrays or
                    // plain types counts as a match, including by-ref names.
                    if (!typeString.Equals("System.Double[]") &&
                        !typeString.Equals("System.Int32[]") &&
                        !typeString.Equals("System.Int16[]") &&
                        !typeString.Equals("System.Boolean[]") &&
                        !typeString.Equals("System.String[]"))
                    {
                        return true;
                    }
                }
                else
                {
                    // if we have a struct type then the parameter type
                    // should not match one of the plain types (ex., System.Int32)
                    if (!typeString.Equals("System.Double") &&
                        !typeString.Equals("System.Int32") &&
                        !typeString.Equals("System.Int16") &&
                        !typeString.Equals("System.Boolean") &&
                        !typeString.Equals("System.String"))
                    {
                        return true;
                    }
                }
            }

            // no match 
            return false;
        }

        /// <summary>
        /// A null lease keeps the argument alive while the host still holds it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    // class for Arguments that contain only one member
    [ComVisible(true),
    Guid("CD3E839F-4349-40FC-BE26-156F1F36EBD3")]
    internal class SimpleArg : Arg
    {
        private object m_data;

        public object Data
        {
            get
            {
                return m_data;
            }
            set
            {
                m_data = value;
            }
        }

        /// <summary>
        /// Data is returned unconverted and the target type is ignored, so the value must already
        /// fit the parameter.
        /// </summary>
        public override object GetObject(Type t)
        {
            return Data;
        }
    }

    // class for Arguments that contain multiple members
    [ComVisible(true),
    Guid("49408020-E80E-4C41-9C12-B52A1ED6A188")]
    internal abstract class ComplexArg : Arg
    {
        public Arg[] Members
        {
            get
            {
                return m_members;
            }
            set
            {
                m_members = value;
            }
        }

        private Arg[] m_members;
    }

    // class for passing arrays as arguments
    [ComVisible(true),
    Guid("46F575A5-1F66-4AE0-BE16-8F4ED15A97BE")]
    internal class ArrayArg : ComplexArg
    {
        MBParamType m_memberType;

        /// <summary>
        /// Arrays default to ByRef, so their elements are refreshed after every call.
        /// </summary>
        public ArrayArg()
        {
            // set our param type
            this.ParamType = MBParamType.Array;
            this.ByRef = true;
        }

        /// <summary>
        /// The copy shares the Members array with the original. ParamType and ByRef are not copied,
        /// because the copy is only used to build the managed array.
        /// </summary>
        public ArrayArg(ArrayArg originalArg)
        {
            this.m_bCreatedInManaged = true;
            this.Members = originalArg.Members;
            this.MemberParamType = originalArg.MemberParamType;
        }

        public MBParamType MemberParamType
        {
            get
            {
                return this.m_memberType;
            }
            set
            {
                this.m_memberType = value;
            }
        }

        /// <summary>
        /// Builds a typed array from the members. Null Members gives null. An array type
        /// contributes its element type, and any other type is used as the element type itself.
        /// </summary>
        public override object GetObject(Type t)
        {
            if (this.Members == null)
            {
                return null;
            }

            string name = t.FullName;
            Type baseType = null;

            // type should be an array 
            if (name.EndsWith("[]"))
            {
                baseType = t.GetElementType();
            }
            else
            {
                baseType = t;
            }

            // make an array 
            ArrayList objAL = new ArrayList();

            // add elements 
            int length = Members.Length;
            for (int i = 0; i < length; i++)
            {
                // get the object 
                Arg arg = Members[i];

                // if struct, make a special copy
                if (arg is StructArg)
                {
                    // Each struct element is rebuilt through a managed copy, so the constructor
                    // lookup runs against the element type.
                    StructArg clonedArg = new StructArg((StructArg)arg);
                    objAL.Add(clonedArg.GetObject(baseType));
                }
                else
                {
                    objAL.Add(arg.GetObject(baseType));
                }

            }

            // return an object array
            return objAL.ToArray(baseType);
        }
    }

    // class for passing a non-atomic arguments
    [ComVisible(true),
    Guid("C4552566-6740-4E51-8D62-CD0E54E0E77B")]
    internal class StructArg : ComplexArg
    {
        /// <summary>
        /// Instances from the host arrive with the flag false. Only copies set it.
        /// </summary>
        public StructArg() 
        {
            m_bCreatedInManaged = false;
            // set our param type
            this.ParamType = MBParamType.Struct;
        }

        public StructArg(StructArg originalArg)
        {
            this.m_bCreatedInManaged = true;
            this.Members = originalArg.Members;
        }

        /// <summary>
        /// A host-supplied instance is first copied and the copy builds the object, so this
        /// recursion stops after one level.
        /// </summary>
        public override object GetObject(Type t)
        {
            // if the StructArg was not created in managed code (the default), 
            // then we need to get a new Arg so we can determine the ctor based the type t
            if (!this.m_bCreatedInManaged)
            {
                StructArg newStructArg = new StructArg(this);
                return newStructArg.GetObject(t);
            }

            object newObj = null;

            // get our members
            if ((Members != null) && (Members.Length > 0))
            {
                // Uses the first public constructor whose parameter count and kinds fit the
                // members. Each member is converted to that parameter's type, recursively for
                // nested structs.
                ConstructorInfo ci = GetConstructor(t);

                // if we found a matching ctor
                if (ci != null)
                {
                    // get the params in an array 
                    ParameterInfo[] pi = ci.GetParameters();

                    // create an array list 
                    ArrayList parms = new ArrayList();

                    // for each member 
                    int length = Members.Length;
                    for (int i = 0; i < length; i++)
                    {
                        // get the object 
                        parms.Add(Members[i].GetObject(pi[i].ParameterType));
                    }

                    // convert to an array 
                    object[] objParms = parms.ToArray();

                    // create this object 
                    newObj = ci.Invoke(objParms);
                }
            }

            // make sure we have an object 
            if (newObj == null)
            {
                // Empty or null members, or no fitting constructor, end here. CallMethod reports
                // this ArgumentException as an invalid argument.
                throw new ArgumentException();
            }

            return newObj;
        }

        /// <summary>
        /// Finds a constructor on the parameter type. For a by-ref parameter the '&amp;' is cut
        /// from the assembly-qualified name, so "NS.Point&amp;, Asm" becomes "NS.Point, Asm".
        /// </summary>
        private ConstructorInfo GetConstructor(Type tOriginal)
        {
            Type t = null;
            // for ByRef args, the type will have a "&" at the end, so strip it off before trying to create the type
            string name = tOriginal.AssemblyQualifiedName;
            int idx = name.IndexOf("&");
            if (idx > 0)
            {
                // cut the '&' out
                name = name.Substring(0, idx) + name.Substring(idx + 1, name.Length - (idx + 1));
                // Type.GetType returns null when the name cannot be resolved, and that leads to no
                // constructor.
                t = Type.GetType(name);
            }
            else
            {
                t = tOriginal;
            }

            // type 
            if (t != null)
            {
                // get the constructors 
                ConstructorInfo[] ci = t.GetConstructors();

                // must have at least 1 
                if ((ci != null) && (ci.Length > 0))
                {
                    // check each constructor for a correct number of arguments 
                    for (int i = 0; i < ci.Length; i++)
                    {
                        // check each ctor 
                        ConstructorInfo item = ci[i];

                        // get the params 
                        ParameterInfo[] pi = item.GetParameters();

                        // if #args match 
                        if (pi.Length == Members.Length)
                        {
                            // check each type 
                            bool typesMatch = true;

                            for (int j = 0; j < pi.Length; j++)
                            {
                                bool isArray = false;
                                MBParamType pt = Members[j].ParamType;

                                // if we have an array of structs then we
                                // will check the array element type
                                if (pt == MBParamType.Array)
                                {
                                    // For an array member, the element kind is compared with
                                    // isArray set.
                                    isArray = true;
                                    ArrayArg memberArg = Members[j] as ArrayArg;
                                    pt = memberArg.MemberParamType;
                                }

                                if (!ParamTypeMatchesTypeString(pt, isArray, Members[j].ByRef, pi[j].ParameterType.FullName))
                                {
                                    typesMatch = false;
                                }
                            }

                            // if the types match 
                            if (typesMatch)
                            {
                                return item;
                            }
                        }
                    }
                }
            }
            // no ctor 
            return null;
        }
    }
}
