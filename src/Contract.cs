/*
 * Decides whether a method is approved by reading its IL for the methods it calls. Callees walks
 * the body opcode by opcode through a table of every OpCodes value and yields each method-token
 * operand, resolved in the method's module. The ConstraintAttributes on those callees become the
 * method's constraints, and CommitmentAttribute on the method clears them. Approval holds when
 * none remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using static System.Reflection.Emit.OperandType;

namespace Zenbenex.Framework.Verifications
{
    public interface IConstraint
    {
        string ConstraintName { get; }
    }

    public static class Contract
    {
        /// <summary>
        /// Marks a method whose callers are checked against this constraint.
        /// </summary>
        public class ConstraintAttribute : Attribute, IConstraint
        {
            public ConstraintAttribute(string name)
            {
                ConstraintName = name;
            }

            public string ConstraintName { get; }
        }

        /// <summary>
        /// Marks a method that commits to the constraints of what it calls; the text is for the reader.
        /// </summary>
        public class CommitmentAttribute : Attribute
        {
            public CommitmentAttribute(string text)
            {
            }
        }

        /// <summary>
        /// Keyed by OpCode.Value, which is negative for two-byte opcodes because the 0xFE prefix
        /// fills the high byte.
        /// </summary>
        static readonly Dictionary<short, OpCode> codes = typeof(OpCodes).GetFields()
            .Select(f => (OpCode)f.GetValue(null)).ToDictionary(op => op.Value);

        /// <summary>
        /// The constraints of every method or constructor that meth's body calls, each once.
        /// </summary>
        public static IEnumerable<IConstraint> GetConstraints(MethodInfo meth)
        {
            // Only direct callees count. Distinct uses Attribute's field-wise equality, so one
            // name on two callees appears once.
            return Callees(meth).SelectMany(m => m.GetCustomAttributes<ConstraintAttribute>()).Distinct();
        }

        public static IEnumerable<IConstraint> GetOpenConstraints(MethodInfo meth)
        {
            return meth.IsDefined(typeof(CommitmentAttribute)) ? new IConstraint[0] : GetConstraints(meth);
        }

        public static bool Approval(MethodInfo meth)
        {
            return !GetOpenConstraints(meth).Any();
        }

        static IEnumerable<MethodBase> Callees(MethodInfo meth)
        {
            byte[] il = meth.GetMethodBody().GetILAsByteArray();
            for (int i = 0; i < il.Length; )
            {
                // Bytes FE 01 give key (short)0xFE01, and any other first byte is a one-byte
                // opcode.
                OpCode op = codes[il[i] == 0xFE ? (short)(0xFE00 | il[i + 1]) : il[i]];
                i += op.Size;
                if (op.OperandType == InlineMethod)
                {
                    yield return meth.Module.ResolveMethod(BitConverter.ToInt32(il, i));
                }
                // A switch operand is a 4-byte count plus 4 bytes per target, so 3 targets skip 16
                // bytes. Unlisted kinds are 4 bytes.
                i += op.OperandType switch
                {
                    InlineNone => 0,
                    ShortInlineBrTarget or ShortInlineI or ShortInlineVar => 1,
                    InlineVar => 2,
                    InlineI8 or InlineR => 8,
                    InlineSwitch => 4 + 4 * BitConverter.ToInt32(il, i),
                    _ => 4
                };
            }
        }
    }
}
