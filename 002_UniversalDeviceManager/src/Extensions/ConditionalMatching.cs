/*
 * Compares two values of one primitive type under an IdentityOperator and returns the result as a
 * bool. The single method picks a branch by the exact type of TValue, converts both arguments to
 * that type and applies the operator; strings support only equality and inequality. Less and More
 * state something about valueB relative to valueA. Any type or operator with no branch yields
 * false rather than an exception.
 */
using System;

namespace UniversalDeviceManager.Extensions
{
    public static class ConditionalMatching
    {
        /// <summary>
        /// Both arguments must be non-null, and TValue must be one of the eleven numeric types or
        /// string for the result to mean anything. AddConditional passes the stored threshold as
        /// valueA and the live reading as valueB.
        /// </summary>
        public static bool IsConditional<TValue>(TValue valueA, TValue valueB, IdentityOperator @operator)
        {
            // For a non-nullable value type this test is always false, so only reference types and
            // nullable types can throw here.
            if (valueA == null)
            {
                throw new ArgumentNullException("valueA");
            }

            if (valueB == null)
            {
                throw new ArgumentNullException("valueB");
            }

            // Matching is by exact type, so int? or an enum reaches none of the branches and ends
            // at return false. Because TValue is already that type, no Convert call can overflow
            // or lose precision.
            if (typeof(TValue) == typeof(byte))
            {
                if (@operator == IdentityOperator.Equally)
                {
                    return Convert.ToByte(valueA) == Convert.ToByte(valueB);
                }

                if (@operator == IdentityOperator.NotEqually)
                {
                    return Convert.ToByte(valueA) != Convert.ToByte(valueB);
                }

                // Less returns valueA > valueB, meaning valueB is less than valueA. Example:
                // valueA 10 and valueB 4 give 10 > 4, true; valueA 4 and valueB 10 give false.
                if (@operator == IdentityOperator.Less)
                {
                    return Convert.ToByte(valueA) > Convert.ToByte(valueB);
                }

                // More returns valueA < valueB, meaning valueB is more than valueA. Example:
                // valueA 10 and valueB 12 give true. Equal values give false for both Less and
                // More.
                if (@operator == IdentityOperator.More)
                {
                    return Convert.ToByte(valueA) < Convert.ToByte(valueB);
                }
            }
            else if (typeof(TValue) == typeof(sbyte))
            {
                // Signed types keep their sign through the conversion: valueA -1 and valueB -5
                // with Less give -1 > -5, true.
                if (@operator == IdentityOperator.Equally)
                {
                    return Convert.ToSByte(valueA) == Convert.ToSByte(valueB);
                }

                if (@operator == IdentityOperator.NotEqually)
                {
                    return Convert.ToSByte(valueA) != Convert.ToSByte(valueB);
                }

                if (@operator == IdentityOperator.Less)
                {
                    return Convert.ToSByte(valueA) > Convert.ToSByte(valueB);
                }

                if (@operator == IdentityOperator.More)
                {
                    return Convert.ToSByte(valueA) < Convert.ToSByte(valueB);
                }
            }
            else if (typeof(TValue) == typeof(short))
            {
                if (@operator == IdentityOperator.Equally)
                {
                    return Convert.ToInt16(valueA) == Convert.ToInt16(valueB);
                }

                if (@operator == IdentityOperator.NotEqually)
                {
                    return Convert.ToInt16(valueA) != Convert.ToInt16(valueB);
                }

                if (@operator == IdentityOperator.Less)
                {
                    return Convert.ToInt16(valueA) > Convert.ToInt16(valueB);
                }

                if (@operator == IdentityOperator.More)
                {
                    return Convert.ToInt16(valueA) < Convert.ToInt16(valueB);
                }
            }
            else if (typeof(TValue) == typeof(ushort))
            {
                if (@operator == IdentityOperator.Equally)
                {
                    return Convert.ToUInt16(valueA) == Convert.ToUInt16(valueB);
                }

                if (@operator == IdentityOperator.NotEqually)
                {
                    return Convert.ToUInt16(valueA) != Convert.ToUInt16(valueB);
                }

                if (@operator == IdentityOperator.Less)
                {
                    return Convert.ToUInt16(valueA) > Convert.ToUInt16(valueB);
                }

                if (@operator == IdentityOperator.More)
                {
                    return Convert.ToUInt16(valueA) < Convert.ToUInt16(valueB);
                }
            }
            else if (typeof(TValue) == typeof(int))
            {
                // Same four operators as above; an operator value outside these four leaves the
                // block and ends at return false.
                if (@operator == IdentityOperator.Equally)
                {
                    return Convert.ToInt32(valueA) == Convert.ToInt32(valueB);
                }

                if (@operator == IdentityOperator.NotEqually)
                {
                    return Convert.ToInt32(valueA) != Convert.ToInt32(valueB);
                }

                if (@operator == IdentityOperator.Less)
                {
                    return Convert.ToInt32(valueA) > Convert.ToInt32(valueB);
                }

                if (@operator == IdentityOperator.More)
                {
                    return Convert.ToInt32(valueA) < Convert.ToInt32(valueB);
                }
            }
            else if (typeof(TValue) == typeof(uint))
            {
                if (@operator == IdentityOperator.Equally)
                {
                    return Convert.ToUInt32(valueA) == Convert.ToUInt32(valueB);
                }

                if (@operator == IdentityOperator.NotEqually)
                {
                    return Convert.ToUInt32(valueA) != Convert.ToUInt32(valueB);
                }

                if (@operator == IdentityOperator.Less)
                {
                    return Convert.ToUInt32(valueA) > Convert.ToUInt32(valueB);
                }

                if (@operator == IdentityOperator.More)
                {
                    return Convert.ToUInt32(valueA) < Convert.ToUInt32(valueB);
                }
            }
            else if (typeof(TValue) == typeof(long))
            {
                // Example: valueA 0 and valueB -1 with Less give 0 > -1, true.
                if (@operator == IdentityOperator.Equally)
                {
                    return Convert.ToInt64(valueA) == Convert.ToInt64(valueB);
                }

                if (@operator == IdentityOperator.NotEqually)
                {
                    return Convert.ToInt64(valueA) != Convert.ToInt64(valueB);
                }

                if (@operator == IdentityOperator.Less)
                {
                    return Convert.ToInt64(valueA) > Convert.ToInt64(valueB);
                }

                if (@operator == IdentityOperator.More)
                {
                    return Convert.ToInt64(valueA) < Convert.ToInt64(valueB);
                }
            }
            else if (typeof(TValue) == typeof(ulong))
            {
                // ulong compares over its full range without passing through a signed type, so
                // valueA 0 and valueB ulong.MaxValue with More give true.
                if (@operator == IdentityOperator.Equally)
                {
                    return Convert.ToUInt64(valueA) == Convert.ToUInt64(valueB);
                }

                if (@operator == IdentityOperator.NotEqually)
                {
                    return Convert.ToUInt64(valueA) != Convert.ToUInt64(valueB);
                }

                if (@operator == IdentityOperator.Less)
                {
                    return Convert.ToUInt64(valueA) > Convert.ToUInt64(valueB);
                }

                if (@operator == IdentityOperator.More)
                {
                    return Convert.ToUInt64(valueA) < Convert.ToUInt64(valueB);
                }
            }
            else if (typeof(TValue) == typeof(decimal))
            {
                // decimal compares exactly, so 0.1 and 0.10 are equal under Equally.
                if (@operator == IdentityOperator.Equally)
                {
                    return Convert.ToDecimal(valueA) == Convert.ToDecimal(valueB);
                }

                if (@operator == IdentityOperator.NotEqually)
                {
                    return Convert.ToDecimal(valueA) != Convert.ToDecimal(valueB);
                }

                if (@operator == IdentityOperator.Less)
                {
                    return Convert.ToDecimal(valueA) > Convert.ToDecimal(valueB);
                }

                if (@operator == IdentityOperator.More)
                {
                    return Convert.ToDecimal(valueA) < Convert.ToDecimal(valueB);
                }
            }
            else if (typeof(TValue) == typeof(double))
            {
                // With NaN on either side, Equally, Less and More give false and NotEqually gives
                // true, following IEEE comparison.
                if (@operator == IdentityOperator.Equally)
                {
                    return Convert.ToDouble(valueA) == Convert.ToDouble(valueB);
                }

                if (@operator == IdentityOperator.NotEqually)
                {
                    return Convert.ToDouble(valueA) != Convert.ToDouble(valueB);
                }

                if (@operator == IdentityOperator.Less)
                {
                    return Convert.ToDouble(valueA) > Convert.ToDouble(valueB);
                }

                if (@operator == IdentityOperator.More)
                {
                    return Convert.ToDouble(valueA) < Convert.ToDouble(valueB);
                }
            }
            else if (typeof(TValue) == typeof(float))
            {
                // float values compare at single precision and are not widened to double.
                if (@operator == IdentityOperator.Equally)
                {
                    return Convert.ToSingle(valueA) == Convert.ToSingle(valueB);
                }

                if (@operator == IdentityOperator.NotEqually)
                {
                    return Convert.ToSingle(valueA) != Convert.ToSingle(valueB);
                }

                if (@operator == IdentityOperator.Less)
                {
                    return Convert.ToSingle(valueA) > Convert.ToSingle(valueB);
                }

                if (@operator == IdentityOperator.More)
                {
                    return Convert.ToSingle(valueA) < Convert.ToSingle(valueB);
                }
            }
            else if (typeof(TValue) == typeof(string))
            {
                // string compares with ==, an ordinal, case-sensitive match, so "Kg" and "kg" are
                // NotEqually.
                if (@operator == IdentityOperator.Equally)
                {
                    return valueA.ToString() == valueB.ToString();
                }

                // Less and More have no string branch and fall through to false.
                if (@operator == IdentityOperator.NotEqually)
                {
                    return valueA.ToString() != valueB.ToString();
                }
            }

            // Reached for unsupported types, for unsupported operators, and for Less or More on
            // strings; callers cannot tell these cases from a genuine false.
            return false;
        }
    }
}
