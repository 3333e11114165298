/*
 * Two console tests look up call001 and call002 by reflection and print what the Contract helper
 * reports for each: the approval result and the names of the constraints it returns as open. Both
 * targets call Log.Info, which carries a Constraint attribute, and only call002 carries a
 * Commitment attribute, so the pair contrasts the two cases.
 */
using Zenbenex.Framework.Verifications;
using System;
using System.Reflection;

namespace Zenbenex.OpenSources.DbC.TestDriven
{
    public class TestCase
    {
        public void test001()
        {
            // GetMethod returns null if call001 is renamed, so the string must match the method
            // name.
            MethodInfo meth = typeof(TestCase).GetMethod("call001");
            Console.WriteLine("check the call001 can be approved by contract.");
            Console.WriteLine("approval result = :" + Contract.Approval(meth));
            foreach (IConstraint constr in Contract.GetOpenConstraints(meth))
            {
                Console.WriteLine("the constraint of \"" + constr.ConstraintName + "\" is not committed.");
            }
        }

        /// <summary>
        /// for test.(without commit on method, the method the constraint 
        /// of class do not works
        /// </summary>
        public void call001()
        {
            string s = "hello world";
            Log log = new Log();
            log.Info(s);
        }

        public void test002()
        {
            MethodInfo meth = typeof(TestCase).GetMethod("call002");
            Console.WriteLine("check the call002 can be approved by contract.");
            Console.WriteLine("approval result = :" + Contract.Approval(meth));
            foreach (IConstraint constr in Contract.GetOpenConstraints(meth))
            {
                Console.WriteLine("the constraint of \"" + constr.ConstraintName + "\" is not committed.");
            }
            // Prints every constraint GetConstraints returns for call002, independent of the open
            // list above.
            foreach (IConstraint constr in Contract.GetConstraints(meth))
            {
                Console.WriteLine("if without commit on method, the method the constraint \"" + constr.ConstraintName + "\"");
            }
        }

        /// <summary>
        /// This attribute is the only difference between call002 and call001.
        /// </summary>
        [Contract.Commitment("input of log is not null")]
        public void call002()
        {
            string s = "hello world";
            Log log = new Log();
            log.Info(s);
        }
    }

    public class Log
    {
        [Contract.Constraint("message不能空")]
        public void Info(string message)
        {
        }
    }
}
