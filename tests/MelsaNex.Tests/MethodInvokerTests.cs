/*
 * Drives ProAppDomainManager.CallMethod, which finds a static method by assembly, class and method
 * name and builds its parameters from Arg descriptors (SimpleArg, StructArg, ArrayArg). It stores
 * the return value in the result SimpleArg's Data and writes by-ref and array values back into the
 * descriptors. InvokeTargets in this assembly and the Calculator class of ExampleAddIn are the
 * called code. Each lookup or call failure is expected as its own MI exception type, and one
 * static Manager serves all tests.
 */
using System;
using TeltaTro.MelsaNex.Interop;
using Xunit;

namespace MelsaNex.Tests
{
    public struct GridPoint
    {
        public GridPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X;
        public int Y;
    }

    /// <summary>
    /// Methods the host calls in these tests, as it calls an add-in's.
    /// </summary>
    public static class InvokeTargets
    {
        /// <summary>
        /// The StructArg (3, -4) reaches here as a GridPoint: |3| + |-4| = 7.
        /// </summary>
        public static int ManhattanLength(GridPoint p)
        {
            return Math.Abs(p.X) + Math.Abs(p.Y);
        }

        public static double Sum(double[] values)
        {
            double sum = 0;
            foreach (double v in values)
            {
                sum += v;
            }
            return sum;
        }

        /// <summary>
        /// Returns nothing; its only effect is on the array, which the test reads back through the
        /// ArrayArg's member descriptor.
        /// </summary>
        public static void DoubleAll(int[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                values[i] *= 2;
            }
        }

        /// <summary>
        /// Two one-parameter overloads, one taking a struct and one a class; a two-member StructArg
        /// is expected to be refused as ambiguous rather than matched to either.
        /// </summary>
        public static void Twin(GridPoint p) { }
        public static void Twin(Version v) { }

        public static void Fail(string message)
        {
            throw new InvalidOperationException(message);
        }
    }

    public class MethodInvokerTests
    {
        private static readonly ProAppDomainManager Manager = new ProAppDomainManager();

        private static SimpleArg Simple(MBParamType type, object data, bool byRef = false)
        {
            return new SimpleArg { ParamType = type, Data = data, ByRef = byRef };
        }

        /// <summary>
        /// CallMethod fills the empty result passed in; params lets a test give no arguments at
        /// all.
        /// </summary>
        private static SimpleArg Call(string assembly, string className, string method, params Arg[] args)
        {
            SimpleArg result = new SimpleArg();
            Manager.CallMethod(assembly, className, method, args, result);
            return result;
        }

        [Fact]
        public void HostCallsAnAddInsStaticMethodWithSimpleAndByRefArguments()
        {
            SimpleArg total = Simple(MBParamType.Float, 10.0, true);
            SimpleArg result = Call("ExampleAddIn.dll", "ExampleAddIn.Calculator", "PriceLine",
                Simple(MBParamType.String, "sheet"), Simple(MBParamType.Integer, 3), Simple(MBParamType.Float, 2.5), total);

            Assert.Equal("3 x sheet = 7.5", result.Data);
            // The by-ref Float came back changed from 10.0 to 17.5, its start value plus the 7.5
            // total shown in the returned text.
            Assert.Equal(17.5, total.Data);
        }

        [Fact]
        public void StructAndArrayArgumentsAreBuiltAndByRefArraysRefreshed()
        {
            StructArg point = new StructArg { Members = new Arg[] { Simple(MBParamType.Integer, 3), Simple(MBParamType.Integer, -4) } };
            // The assembly is named here without ".dll", while the first test passes
            // "ExampleAddIn.dll"; both spellings are accepted.
            Assert.Equal(7, Call("MelsaNex.Tests", "MelsaNex.Tests.InvokeTargets", "ManhattanLength", point).Data);

            ArrayArg doubles = new ArrayArg { MemberParamType = MBParamType.Float, Members = new Arg[] { Simple(MBParamType.Float, 1.5), Simple(MBParamType.Float, 2.0) } };
            Assert.Equal(3.5, Call("MelsaNex.Tests", "MelsaNex.Tests.InvokeTargets", "Sum", doubles).Data);

            SimpleArg first = Simple(MBParamType.Integer, 5);
            ArrayArg ints = new ArrayArg { MemberParamType = MBParamType.Integer, Members = new Arg[] { first, Simple(MBParamType.Integer, 7) } };
            Call("MelsaNex.Tests", "MelsaNex.Tests.InvokeTargets", "DoubleAll", ints);
            // first is the very object held in Members, so its Data turning from 5 into 10 shows
            // that array members are refreshed after the call.
            Assert.Equal(10, first.Data);
        }

        [Fact]
        public void ErrorsReachTheHostAsTheProgramsOwnExceptions()
        {
            Assert.Throws<MIAssemblyLoadException>(() => Call("NoSuchAddIn", "X", "Y"));
            Assert.Throws<MIClassNotFoundException>(() => Call("ExampleAddIn", "ExampleAddIn.NoSuchClass", "PriceLine"));
            // PriceLine takes four arguments in the first test, so a single Integer matches no
            // method.
            Assert.Throws<MIMethodNotFoundException>(() => Call("ExampleAddIn", "ExampleAddIn.Calculator", "PriceLine", Simple(MBParamType.Integer, 1)));

            StructArg point = new StructArg { Members = new Arg[] { Simple(MBParamType.Integer, 1), Simple(MBParamType.Integer, 2) } };
            Assert.Throws<MIAmbiguousCallException>(() => Call("MelsaNex.Tests", "MelsaNex.Tests.InvokeTargets", "Twin", point));

            MIUserException thrown = Assert.Throws<MIUserException>(() => Call("MelsaNex.Tests", "MelsaNex.Tests.InvokeTargets", "Fail", Simple(MBParamType.String, "no layer")));
            // TypeName carries the exception's type name without its namespace.
            Assert.Equal("InvalidOperationException", thrown.TypeName);
            Assert.Equal("no layer", thrown.Message);
        }
    }
}
