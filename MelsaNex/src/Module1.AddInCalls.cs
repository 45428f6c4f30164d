using TeltaTro.MelsaNex.Interop;

internal partial class Module1
{
    #region AddIn calls
    /// <summary>
    /// The host's call of an add-in method: methodName of className in the add-in's assembly, run in
    /// the add-in's own domain, on the object pThis names or a static one when pThis is null. The
    /// argCount arguments lie at pArgs, each passed by reference where its byte in pByRef is not 0.
    /// The return value goes into pReturn, and by-reference values and array members back into
    /// pArgs. Failures reach the host as the program's exceptions.
    /// </summary>
    internal static unsafe void CallAddInMethod(sbyte* pAddInFileName, sbyte* pAssemblyName, sbyte* pClassName, sbyte* pMethodName,
        Engine.ALLTYPE* pArgs, int argCount, byte* pByRef, Engine.ALLTYPE* pReturn, Engine.ALLTYPE* pThis)
    {
        Arg[] args = new Arg[argCount];
        for (int i = 0; i < argCount; ++i)
        {
            Engine.ALLTYPE* pArg = pArgs + i;
            if (pArg->ptype == Engine.ALLTYPE_TYPE.ALLTYPE_STRUCT)
            {
                args[i] = GetStructArg(pArg);
            }
            else if (pArg->ptype == Engine.ALLTYPE_TYPE.ALLTYPE_ARRAY)
            {
                args[i] = GetArrayArg(pArg);
            }
            else
            {
                args[i] = GetSimpleArg(pArg, pByRef[i] != 0);
            }
        }
        SimpleArg returnArg = GetSimpleArg(pReturn, false);
        SimpleArg thisPtr = pThis == null ? null : GetSimpleArg(pThis, false);

        AddInManager.Instance.CallMethod(new string(pAddInFileName), new string(pAssemblyName), new string(pClassName),
            new string(pMethodName), args, returnArg, thisPtr);

        ApplySimpleArg(pReturn, returnArg);
        for (int i = 0; i < argCount; ++i)
        {
            if (args[i] is ArrayArg)
            {
                ApplyArrayArg(pArgs + i, (ArrayArg)args[i]);
            }
            else if (args[i] is SimpleArg && args[i].ByRef)
            {
                ApplySimpleArg(pArgs + i, (SimpleArg)args[i]);
            }
        }
    }
    #endregion
}
