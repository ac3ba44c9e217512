/*
 * Static checks on user input strings: regular-expression validators for passwords, email, IDs,
 * names, phones, postcodes, dates and URLs, parse-based numeric checks, and digit-only checks for
 * account and certificate numbers. GetStrLength and GetStrEncoding measure and cut text by its
 * size in code page 936, where Chinese characters take two bytes.
 */
using System;
using System.Text.RegularExpressions;

namespace Microsoft.ZJVNET.CommonFunction.CommonUtil
{
    public sealed class CommonUtil
    {
        /// <summary>
        /// Requires 8 to 10 characters that include a digit, a lowercase letter and an uppercase
        /// letter.
        /// </summary>
        private static bool IsStrongPassword(string password)
        {
            Regex regex = new Regex("^(?=.*\\d)(?=.*[a-z])(?=.*[A-Z]).{8,10}$");
            return regex.IsMatch(password);
        }

        public static bool IsValidEmail(string email)
        {
            Regex regex = new Regex("^([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?)$");
            return regex.IsMatch(email);
        }

        public static bool IsValidInt(string strInt)
        {
            bool Result = true;
            try
            {
                // Parse throws on null, bad format or overflow, so "2147483648" gives false.
                System.Int32.Parse(strInt);
            }
            catch
            {
                Result = false;
            }
            return Result;
        }

        public static bool IsValidFloat(string strFloat)
        {
            bool Result = true;
            try
            {
                // Parse uses the current culture, so the accepted decimal separator follows the
                // server settings.
                System.Double.Parse(strFloat);
            }
            catch
            {
                Result = false;
            }
            return Result;
        }

        //中文字符看作2位，字母和数字看作1位
        public static int GetStrLength(string str)
        {
            System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(936);
            byte[] srcBytesArray = encoding.GetBytes(str);
            // "ab中" gives 4: one byte for each letter and two for the Chinese character.
            return srcBytesArray.Length;
        }

        public static string GetStrEncoding(string str, int len)
        {

            System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(936);
            byte[] srcBytesArray = encoding.GetBytes(str);

            // The whole string comes back when it already fits in len bytes or when len is zero or
            // negative.
            if (srcBytesArray.Length > len && len > 0)
            {
                // A cut inside a double-byte character drops that character.
                string cut = encoding.GetString(srcBytesArray, 0, len);
                // For "中文" with len 3 the decoded cut ends in a character that differs from
                // str[1], so only "中" is returned.
                return cut.Length == 0 || cut[cut.Length - 1] == str[cut.Length - 1] ? cut : cut.Substring(0, cut.Length - 1);
            }
            else
                return str;

        }

        public static bool IsValidCert(string Cert)
        {
            // 15 digits, or 17 digits followed by a digit or a lowercase x.
            Regex regex = new Regex("^(\\d{15}|\\d{17}[\\dx])$");
            return regex.IsMatch(Cert);
        }

        public static bool IsValidUserName(string UserName)
        {
            // A letter followed by 5 to 27 letters, digits or underscores, so 6 to 28 characters
            // in all.
            Regex regex = new Regex("^[a-zA-Z][a-zA-Z0-9_]{5,27}$");
            return regex.IsMatch(UserName);
        }

        public static bool IsValidEnPersonName(string EnPersonName)
        {
            Regex regex = new Regex("^[a-zA-Z]{1,30}$");
            return regex.IsMatch(EnPersonName);
        }

        public static bool IsValidPassWord(string PassWord)
        {
            // \w in .NET also accepts underscores and Unicode letters, so non-ASCII letters pass.
            Regex regex = new Regex("^(\\w){6,20}$");
            return regex.IsMatch(PassWord);
        }

        public static bool IsValidTel(string Tel)
        {
            Regex regex = new Regex("^[+]{0,1}(\\d){1,3}[ ]?([-]?((\\d)|[ ]))+$");
            return regex.IsMatch(Tel);
        }

        public static bool IsValidMobil(string Mobil)
        {
            // Any one alternative is enough: area code and dash, 3 to 8 bare digits, area code in
            // parentheses, or 11 digits starting 13 with an optional leading 0.
            Regex regex = new Regex("(^[0-9]{3,4}\\-[0-9]{3,8}$)|(^[0-9]{3,8}$)|(^\\([0-9]{3,4}\\)[0-9]{3,8}$)|(^0{0,1}13[0-9]{9}$)");
            return regex.IsMatch(Mobil);
        }

        public static bool IsValidZip(string Zip)
        {
            // Six digits with a nonzero first digit.
            Regex regex = new Regex("^[1-9]{1}(\\d){5}$");
            return regex.IsMatch(Zip);
        }

        public static bool IsValidDate(string Date)
        {
            Regex regex = new Regex("^[12]{1}(\\d){3}[-][01]?(\\d){1}[-][0123]?(\\d){1}$");
            DateTime day;
            // The regex fixes the shape and TryParseExact rejects impossible days, so "2023-02-30"
            // fails.
            if (!regex.IsMatch(Date) || !DateTime.TryParseExact(Date, "yyyy-M-d", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out day))
                return false;

            // Ordinal-style string comparison on the year prefix rejects years before 1753.
            if (Date.CompareTo("1753-01-01") < 0)
                return false;

            return true;
        }

        public static bool IsValidEnName(string EnName)
        {
            // Unanchored, so any string containing at least one ASCII letter passes, such as
            // "1a2".
            Regex regex = new Regex("[a-zA-Z]");
            return regex.IsMatch(EnName);
        }

        public static bool IsValidUrl(string url)
        {
            Regex regex = new Regex("http://([\\w-]+\\.)+[\\w-]+(/[\\w- ./?%&=]*)?");
            return regex.IsMatch(url);
        }

        //字符串校验，只允许数字和*，空串视为合法
        public static bool IsValidBankAccount(string sValue)
        {
            // Null is not equal to "", so a null value reaches sValue.Length and throws
            // NullReferenceException.
            if (sValue == "")
                return true;

            //本方法先假设取值范围为：0123456789*
            bool result = false;

            string intStr = "0123456789*";
            // Each character must be a digit or '*': "12*4" passes, "12a" fails at 'a'.
            for (int i = 0; i < sValue.Length; i++)
            {
                char ch = sValue[i];
                result = false;
                for (int j = 0; j < intStr.Length; j++)
                {
                    if (ch == intStr[j])
                    {
                        result = true;
                        break;
                    }
                }
                if (!result)
                    return false;
            }

            return true;
        }

        //只允许数字和*，空串视为合法

        public static bool IsValidSPCert(string sValue)
        {
            if (sValue == "")
                return true;

            //本方法先假设取值范围为：0123456789*
            bool result = false;

            string intStr = "0123456789*";
            // Same character rule as IsValidBankAccount.
            for (int i = 0; i < sValue.Length; i++)
            {
                char ch = sValue[i];
                result = false;
                for (int j = 0; j < intStr.Length; j++)
                {
                    if (ch == intStr[j])
                    {
                        result = true;
                        break;
                    }
                }
                if (!result)
                    return false;
            }

            return true;
        }

        //企业证件号校验
        //此处只校验是否含有13位数字
        public static bool IsValidEnterpriseCert(string sValue)
        {
            if (sValue == "")
                return true;
            // Anything other than "" must be exactly 13 characters, all digits.
            if (sValue.Length != 13)
                return false;

            //本方法先假设取值范围为：0123456789
            bool result = false;

            string intStr = "0123456789";
            for (int i = 0; i < sValue.Length; i++)
            {
                char ch = sValue[i];
                result = false;
                for (int j = 0; j < intStr.Length; j++)
                {
                    if (ch == intStr[j])
                    {
                        result = true;
                        break;
                    }
                }
                if (!result)
                    return false;
            }

            return true;
        }
    }
}
