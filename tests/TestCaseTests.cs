/*
 * xUnit checks of TestCase: two compare its console output line by line, and one calls Contract
 * directly on test002.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;
using Zenbenex.Framework.Verifications;
using Zenbenex.OpenSources.DbC.TestDriven;

public class TestCaseTests
{
    /// <summary>
    /// Points Console at a StringWriter, runs the test and returns its non-empty output lines.
    /// RemoveEmptyEntries drops the blank after the final newline.
    /// </summary>
    static string[] Run(Action<TestCase> test)
    {
        StringWriter w = new StringWriter();
        Console.SetOut(w);
        test(new TestCase());
        return w.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
    }

    [Fact]
    public void test001_call001_is_not_approved()
    {
        Assert.Equal(new[] {
            "check the call001 can be approved by contract.",
            "approval result = :False",
            "the constraint of \"message不能空\" is not committed." }, Run(t => t.test001()));
    }

    [Fact]
    public void test002_call002_is_approved()
    {
        Assert.Equal(new[] {
            "check the call002 can be approved by contract.",
            "approval result = :True",
            "if without commit on method, the method the constraint \"message不能空\"" }, Run(t => t.test002()));
    }

    [Fact]
    public void no_constrained_callee_is_approved()
    {
        // the walk steps over test002's branches and try/finally
        MethodInfo meth = typeof(TestCase).GetMethod("test002");
        Assert.Empty(Contract.GetConstraints(meth));
        // Approval follows from the empty set whether or not test002 is committed.
        Assert.True(Contract.Approval(meth));
    }
}
