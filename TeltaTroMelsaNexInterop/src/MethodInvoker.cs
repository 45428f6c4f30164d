/*
 * Lets the host call public managed methods by name with a list of Arg descriptors, and receive
 * the result and any updated by-reference values. CallMethod scans the type's public methods for
 * one with the requested name, argument count and static-ness, and grades each candidate with
 * ArgsMatch. GetObjectArray converts the Args into CLR values for the chosen method's parameters,
 * reflection invokes the method, and RefreshByRefArgs copies values the callee changed back into
 * the original Args. Most failures surface as MI exception types; an ArgumentException raised
 * during the call is rethrown as is.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

// Handles calls from the host into static managed methods
namespace TeltaTro.MelsaNex.Interop
{
    // class for MethodInvoker methods 
    [ComVisible(true)]
    internal class MethodInvoker
    {
        /// <summary>
        /// Grade for one candidate: Yes when every argument matches its parameter type exactly,
        /// Maybe when nothing mismatches but at least one argument is a struct or array of structs
        /// (whose check only rules out a few plain types), and No otherwise.
        /// </summary>
        private enum ParametersMatch
        {
            Yes,
            No,
            Maybe
        }

        /// <summary>
        /// Compares the Args with the parameters position by position; a different count is No at
        /// once, and zero Args against zero parameters is Yes because the loop never runs.
        /// </summary>
        private static ParametersMatch ArgsMatch(Arg[] args, ParameterInfo[] reflectedParams)
        {
            ParametersMatch match = ParametersMatch.No;
            int argsLength = args == null ? 0 : args.Length;

            // we must have an exact number of args 
            if (argsLength == reflectedParams.Length)
            {
                int numExactMatches = 0;
                int numMismatches = 0;
                int numStructMatches = 0;

                // The loop stops at the first mismatch, since one mismatch is enough to reject the
                // candidate.
                for (int i = 0; i < argsLength && numMismatches == 0; i++)
                {
                    Type pType = reflectedParams[i].ParameterType;

                    // check atomic types 
                    switch (args[i].ParamType)
                    {
                        case MBParamType.Float:
                        case MBParamType.Integer:
                        case MBParamType.Logical:
                        case MBParamType.SmallInt:
                        case MBParamType.String:
                        case MBParamType.StringFixed:
                        case MBParamType.SingleParam:
                        case MBParamType.IntPtrParam:
                        case MBParamType.LargeIntParam:
                        case MBParamType.VariantParam:
                            // Atomic Args are matched by full type name, with "&" appended for
                            // by-reference Args; for example, an Integer Arg with ByRef set
                            // matches only a parameter whose FullName is "System.Int32&".
                            if (Arg.ParamTypeMatchesTypeString(args[i].ParamType, false,
                                                            args[i].ByRef, pType.FullName))
                            {
                                numExactMatches++;
                            }
                            else
                            {
                                numMismatches++;
                            }
                            break;

                        // array of atomic types 
                        case MBParamType.Array:
                            // An Array ParamType on an Arg that is not an ArrayArg has no members
                            // to convert, so it counts as a mismatch.
                            ArrayArg asArray = args[i] as ArrayArg;
                            if (asArray != null)
                            {
                                // Arrays compare the member type with "[]" appended, for example
                                // Integer members against "System.Int32[]", without using the
                                // Arg's ByRef flag.
                                if (Arg.ParamTypeMatchesTypeString(asArray.MemberParamType, true, false, pType.FullName))
                                {
                                    // An array of structs passes whenever the parameter is not one
                                    // of five plain array types, so it is graded as a struct
                                    // match.
                                    if (asArray.MemberParamType == MBParamType.Struct)
                                    {
                                        numStructMatches++;
                                    }
                                    else
                                    {
                                        numExactMatches++;
                                    }
                                }
                                else
                                {
                                    numMismatches++;
                                }
                            }
                            else
                            {
                                numMismatches++;
                            }
                            break;

                        // structure 
                        case MBParamType.Struct:
                            // For a struct, the name test only excludes System.Double, Int32,
                            // Int16, Boolean and String, so a Struct Arg against a System.Int64
                            // parameter still passes; that is why struct matches only give Maybe.
                            if (Arg.ParamTypeMatchesTypeString(args[i].ParamType, false,
                                                            args[i].ByRef, pType.FullName))
                            {
                                numStructMatches++;
                            }
                            else
                            {
                                numMismatches++;
                            }
                            break;
                        // ParamType values not listed above never match any parameter.
                        default:
                            numMismatches++;
                            break;
                    }
                }

                // A single mismatch makes the candidate No, even when every other argument
                // matched.
                if (numMismatches > 0)
                {
                    match = ParametersMatch.No;
                }
                else
                {
                    if (numStructMatches > 0)
                    {
                        match = ParametersMatch.Maybe;
                    }
                    else
                    {
                        match = ParametersMatch.Yes;
                    }
                }
            }
            return match;
        }

        //
        // Get the arguments and convert them to types that function parameters will accept.
        // Then return an array that can be applied to the function parameterInfo object.
        //
        private static object[] GetObjectArray(Arg[] args, MethodInfo mi)
        {
            // Stays null when there are no Args, which MethodInfo.Invoke accepts for a method
            // without parameters.
            object[] parameters = null;

            if ((args != null) && (args.Length > 0))
            {
                // get the params of the method
                ParameterInfo[] miParams = mi.GetParameters();

                // convert to an array list 
                ArrayList parms = new ArrayList();

                // result list 
                for (int i = 0; i < args.Length; i++)
                {
                    // Indexing by i relies on args.Length equaling the method's parameter count,
                    // which CallMethod ensures before calling here.
                    Type parmType = miParams[i].ParameterType;
                    Arg parm = args[i];
                    object convertedData = null;

                    // Struct and array Args are converted through a fresh copy that shares the
                    // original Members; for a StructArg the copy is marked as created in managed
                    // code, which StructArg.GetObject requires before it builds the value from a
                    // matching constructor.
                    if (parm is StructArg)
                    {
                        StructArg clonedArg = new StructArg((StructArg)parm);
                        convertedData = clonedArg.GetObject(parmType);
                    }
                    else if (parm is ArrayArg)
                    {
                        ArrayArg clonedArg = new ArrayArg((ArrayArg)parm);
                        convertedData = clonedArg.GetObject(parmType);
                    }
                    else
                    {
                        // A SimpleArg returns its Data unchanged, so a value of the wrong CLR type
                        // is not caught here but only when the method is invoked.
                        convertedData = parm.GetObject(parmType);
                    }
                    parms.Add(convertedData);
                }

                // convert to a normal array 
                parameters = parms.ToArray();
            }

            return parameters;
        }

        /// <summary>
        /// Runs after the call: MethodInfo.Invoke writes by-reference results into the objs array
        /// it was given, and changes the callee made to a passed array's elements are visible
        /// through that array too.
        /// </summary>
        private static void RefreshByRefArgs(Arg[] args, object[] objs)
        {
            // if we have byref arguments, we may need to re-populate them
            if ((args != null) && (objs != null))
            {
                // for each arg 
                for (int i = 0; i < args.Length; i++)
                {
                    // determin if we need to refresh 
                    if (args[i].ByRef)
                    {
                        // Only Args with ByRef set are refreshed; an ArrayArg built by its
                        // parameterless constructor starts with ByRef set, so its contents are
                        // copied back unless that flag was cleared.
                        if (args[i] is SimpleArg)
                        {
                            // get simple arg 
                            SimpleArg theSimpleArg = args[i] as SimpleArg;

                            // refresh 
                            if (theSimpleArg != null)
                            {
                                theSimpleArg.Data = objs[i];
                            }
                        }
                        else if (args[i] is ArrayArg)
                        {
                            // get the array arg 
                            ArrayArg theArrayArg = args[i] as ArrayArg;

                            // get the members 
                            Arg[] theMembers = theArrayArg.Members;

                            // get the length 
                            int theLength = 0;

                            // we may not have members 
                            if (theMembers != null)
                            {
                                theLength = theMembers.Length;
                            }

                            // An array without members has nothing to update and is skipped.
                            if (theLength > 0)
                            {
                                // determin the type 
                                switch (theArrayArg.MemberParamType)
                                {
                                    // Each case copies element j of the converted array into
                                    // member j; member types without a case here, such as Struct,
                                    // are left as they were.
                                    case MBParamType.Logical:
                                        bool[] b = objs[i] as bool[];
                                        if (b != null)
                                        {
                                            for (int j = 0; j < theLength; j++)
                                            {
                                                SimpleArg s = theMembers[j] as SimpleArg;
                                                if (s != null)
                                                {
                                                    s.Data = b[j];
                                                }
                                            }
                                        }
                                        break;

                                    case MBParamType.SmallInt:
                                        {
                                            short[] s = objs[i] as short[];
                                            if (s != null)
                                            {
                                                for (int j = 0; j < theLength; j++)
                                                {
                                                    SimpleArg sa = theMembers[j] as SimpleArg;
                                                    if (sa != null)
                                                    {
                                                        sa.Data = s[j];
                                                    }
                                                }
                                            }
                                        }
                                        break;

                                    case MBParamType.Integer:
                                        {
                                            // Example: three Integer members are passed as int[3];
                                            // if the method sets element 1 to 7, the second
                                            // member's Data becomes 7.
                                            int[] ii = objs[i] as int[];
                                            if (ii != null)
                                            {
                                                for (int j = 0; j < theLength; j++)
                                                {
                                                    SimpleArg sa = theMembers[j] as SimpleArg;
                                                    if (sa != null)
                                                    {
                                                        sa.Data = ii[j];
                                                    }
                                                }
                                            }
                                        }
                                        break;

                                    case MBParamType.Float:
                                        {
                                            double[] d = objs[i] as double[];
                                            if (d != null)
                                            {
                                                for (int j = 0; j < theLength; j++)
                                                {
                                                    SimpleArg sa = theMembers[j] as SimpleArg;
                                                    if (sa != null)
                                                    {
                                                        sa.Data = d[j];
                                                    }
                                                }
                                            }
                                        }
                                        break;

                                    case MBParamType.String:
                                    case MBParamType.StringFixed:
                                        {
                                            string[] s = objs[i] as string[];
                                            if (s != null)
                                            {
                                                for (int j = 0; j < theLength; j++)
                                                {
                                                    SimpleArg sa = theMembers[j] as SimpleArg;
                                                    if (sa != null)
                                                    {
                                                        sa.Data = s[j];
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Invokes a public method of t, chosen by name and argument kinds: a static one when
        /// instance is null, else an instance method on instance. The name comparison is
        /// case-sensitive.
        /// </summary>
        public static void CallMethod(Type t, string methodName, Arg[] args, SimpleArg returnArg, object instance)
        {
            // value to return
            object resultObj = null;

            // method info arrays
            MethodInfo[] reflectedMethods = null;
            // Holds the best candidate so far: a Yes candidate ends the search, and a Maybe
            // candidate is kept unless a second Maybe turns up.
            MethodInfo reflectedMethod = null;

            // get no. of arguments
            int argsLength = args == null ? 0 : args.Length;

            // get the reflected methods for this class
            reflectedMethods = t.GetMethods();

            // for each method
            int methodsLength = reflectedMethods.Length;
            // GetMethods with no arguments returns public methods only, so non-public methods can
            // never be reached this way.
            for (int i = 0; i < methodsLength; i++)
            {
                // get this parm length
                ParameterInfo[] reflectedParams = reflectedMethods[i].GetParameters();

                // get this method name
                string reflectedMethodName = reflectedMethods[i].Name;

                // if the name and the params match
                if ((reflectedParams.Length == argsLength) &&
                    (reflectedMethodName == methodName) &&
                    (reflectedMethods[i].IsStatic == (instance == null)))
                {
                    // Count, name and static-ness are checked first, so ArgsMatch only grades
                    // candidates that could be called at all.
                    ParametersMatch match = ArgsMatch(args, reflectedParams);

                    // if they are complete (Atomic) matches 
                    if (match == ParametersMatch.Yes)
                        {
                        // found our match 
                        reflectedMethod = reflectedMethods[i];
                        // A Yes found after an earlier Maybe replaces it, so exact matches win
                        // over struct matches, and no later candidate can raise an ambiguity
                        // error.
                        break;
                    }
                    else if (match == ParametersMatch.Maybe)
                    {
                        // if there is no existing match 
                        if (reflectedMethod == null)
                        {
                            reflectedMethod = reflectedMethods[i];
                        }
                        else
                        {
                            // already found a match, reset to not found, throw Ambiguous Exception
                            reflectedMethod = null;
                            // Raised as soon as a second Maybe is seen, even if an exact match
                            // would appear later in the method list.
                            throw new MIAmbiguousCallException(methodName);
                        }

                    }
                }
            }

            // if we didn't find a method 
            if (reflectedMethod == null)
            {
                // Also reached when the name exists but no overload matches the count, static-ness
                // or argument kinds.
                throw new MIMethodNotFoundException(methodName);
            }

            object[] parameters;
            // get the args as objects
            try
            {
                parameters = GetObjectArray(args, reflectedMethod);
            }
            catch (ArgumentException ae)
            {
                // Conversion failures, such as StructArg.GetObject finding no matching constructor
                // and throwing ArgumentException, are reported with the method name attached.
                throw new MIInvalidArgumentException(methodName, ae);
            }
            catch (InvalidCastException ie)
            {
                throw new MIInvalidArgumentException(methodName, ie);
            }

            // Invoke the method
            try
            {
                // invoke the method.  
                //pass null as instance value for static methods
                resultObj = reflectedMethod.Invoke(instance, parameters);

                // save the result
                if (returnArg != null)
                {
                    // Stored even when null; for a void method Invoke yields null.
                    returnArg.Data = resultObj;
                }

                // refresh any byrefargs with potentially new values
                RefreshByRefArgs(args, parameters);
            }
            catch (TargetInvocationException tie)
            {
                // Exceptions thrown by the invoked method arrive wrapped in
                // TargetInvocationException; only the inner exception's type name and message are
                // passed on.
                if (tie.InnerException != null)
                {
                    throw new MIUserException(tie.InnerException.GetType().Name, tie.InnerException.Message);
                }
                else
                {
                    throw new MIUserException("", "");
                }
            }
            catch (ArgumentException are)
            {
                // An ArgumentException, for example from a parameter value of the wrong CLR type,
                // is passed on without wrapping.
                throw are;
            }
            catch (Exception e)
            {
                // Any other failure, including non-argument errors while copying by-reference
                // values back, becomes an MIUserException carrying the type name and message.
                throw new MIUserException(e.GetType().Name, e.Message);
            }
        }
    }
}
