/*
 * Treats strings as counters and adds or subtracts one at the last character. Digits, uppercase
 * and lowercase letters each cycle only within their own range. An overflow carries, or a borrow
 * moves, to the character on the left through a recursive call. Other characters stay as they are
 * and pass the step leftward. The counted versions repeat the single step.
 */
namespace M300Config
{
    class StringOperation
    {
#region 封装的函数

        /// <summary>
        /// 对字符串进行加1操作：末位为0到9、A到Z或a到z时加1，越界则回绕并向前一位进位；末位为其他字符时直接向前一位进位；空串返回"1"。如"ab"→"ac"，"Az"→"Ba"，"9"→"10"。
        /// </summary>
        /// <param name="pStr"></param>
        /// <returns></returns>
        public static string StringIncreaseOne(string pStr)
        {
            string resultString = pStr;

            // A carry past the leftmost character ends here and puts "1" in front: "99" becomes
            // "100", "z" becomes "1a", and "Zz" becomes "1Aa".
            if (pStr.Length == 0)
            {
                resultString = "1";
            }
            else
            {
                string remainder = pStr.Substring(0, pStr.Length - 1);
                // The character is taken as its code so the ranges can be checked: 48–57 for
                // digits, 65–90 for A–Z, and 97–122 for a–z.
                int lastChar = pStr[pStr.Length - 1];

                if ((lastChar >= 48) && (lastChar <= 57))
                {
                    lastChar++;

                    if (lastChar == 58)
                    {
                        lastChar = 48;
                        remainder = StringIncreaseOne(remainder);
                    }
                }
                else if ((lastChar >= 65) && (lastChar <= 90))
                {
                    lastChar++;

                    if (lastChar == 91)
                    {
                        lastChar = 65;
                        remainder = StringIncreaseOne(remainder);
                    }
                }
                else if ((lastChar >= 97) && (lastChar <= 122))
                {
                    lastChar++;

                    if (lastChar == 123)
                    {
                        lastChar = 97;
                        remainder = StringIncreaseOne(remainder);
                    }
                }
                else
                {
                    // lastChar is unchanged, so "a-" becomes "b-".
                    remainder = StringIncreaseOne(remainder);
                }

                resultString = remainder + ((char)lastChar).ToString();
            }

            return resultString;
        }


        /// <summary>
        /// 对字符串进行减1操作：末位为0到9、A到Z或a到z时减1，越界则回绕并向前一位借位；末位为其他字符时直接向前一位借位；空串返回"9"。如"ac"→"ab"，"Ba"→"Az"。
        /// </summary>
        /// <param name="pStr"></param>
        /// <returns></returns>
        public static string StringReducingOne(string pStr)
        {
            string resultString = pStr;

            if (pStr.Length == 0)
            {
                // A borrow past the leftmost character ends here and puts "9" in front: "0"
                // becomes "99", and "a" becomes "9z".
                resultString = "9";
            }
            else
            {
                string remainder = pStr.Substring(0, pStr.Length - 1);
                int lastChar = pStr[pStr.Length - 1];

                if ((lastChar >= 48) && (lastChar <= 57))
                {
                    lastChar--;

                    if (lastChar == 47)
                    {
                        lastChar = 57;
                        remainder = StringReducingOne(remainder);
                    }
                }
                else if ((lastChar >= 65) && (lastChar <= 90))
                {
                    lastChar--;

                    if (lastChar == 64)
                    {
                        lastChar = 90;
                        remainder = StringReducingOne(remainder);
                    }
                }
                else if ((lastChar >= 97) && (lastChar <= 122))
                {
                    lastChar--;

                    if (lastChar == 96)
                    {
                        lastChar = 122;
                        remainder = StringReducingOne(remainder);
                    }
                }
                else
                {
                    // The character is kept and the borrow moves left, so "b-" becomes "a-".
                    remainder = StringReducingOne(remainder);
                }

                resultString = remainder + ((char)lastChar).ToString();
            }

            return resultString;
        }

        /// <summary>
        /// 对字符串连续进行pCount次加1操作。
        /// </summary>
        /// <param name="pStr"></param>
        /// <param name="pCount"></param>
        /// <returns></returns>
        public static string StringIncrease(string pStr, int pCount)
        {
            string result = pStr;

            // When pCount is zero or negative, the input is returned unchanged.
            for (int i = 0; i < pCount; i++)
            {
                result = StringIncreaseOne(result);
            }

            return result;
        }

        /// <summary>
        /// 对字符串连续进行pCount次减1操作。
        /// </summary>
        /// <param name="pStr"></param>
        /// <param name="pCount"></param>
        /// <returns></returns>
        public static string StringReducing(string pStr, int pCount)
        {
            string result = pStr;

            for (int i = 0; i < pCount; i++)
            {
                result = StringReducingOne(result);
            }

            return result;
        }
        
        #endregion
    }
}
