/*
 * Feeds each CommonUtil validator one text it should accept and one it should refuse, then checks
 * the helpers that count and cut by bytes. Every check is a plain call with no shared state. The
 * paired cases mark the edge each rule is expected to keep, such as a leading digit in a user name
 * or a month past 12 in a date.
 */
using Microsoft.ZJVNET.CommonFunction.CommonUtil;
using Xunit;
using Util = Microsoft.ZJVNET.CommonFunction.CommonUtil.CommonUtil;

namespace CommonFunction.Tests
{
    // Validating input text.
    public class ValidationTests
    {
        [Fact]
        public void ValidatorsAcceptGoodAndRefuseBadText()
        {
            Assert.True(Util.IsValidEmail("a.b@example.com"));
            Assert.False(Util.IsValidEmail("a@b"));
            Assert.True(Util.IsValidInt("-12"));
            Assert.False(Util.IsValidInt("1.2"));
            Assert.True(Util.IsValidFloat("1.5"));
            Assert.False(Util.IsValidFloat("x"));
            Assert.True(Util.IsValidCert("110105194912310021"));
            Assert.False(Util.IsValidCert("1101051949"));
            Assert.True(Util.IsValidUserName("user_01"));
            Assert.False(Util.IsValidUserName("1user_01"));
            Assert.True(Util.IsValidEnPersonName("John"));
            Assert.False(Util.IsValidEnPersonName("John Smith"));
            Assert.True(Util.IsValidPassWord("abc123"));
            Assert.False(Util.IsValidPassWord("abc"));
            Assert.True(Util.IsValidTel("+86 10-1234567"));
            Assert.False(Util.IsValidTel("tel"));
            // A long number that fails at its end is refused at once.
            System.Threading.Tasks.Task<bool> longTel = System.Threading.Tasks.Task.Run(() => Util.IsValidTel("1" + new string('2', 40) + "x"));
            // The call runs on a worker task, so a slow match fails this five-second wait instead
            // of hanging the whole test run.
            Assert.True(longTel.Wait(5000));
            Assert.False(longTel.Result);
            Assert.True(Util.IsValidMobil("13912345678"));
            Assert.True(Util.IsValidMobil("(010)1234567"));
            Assert.False(Util.IsValidMobil("12"));
            Assert.True(Util.IsValidZip("310000"));
            Assert.False(Util.IsValidZip("012345"));
            // A single-digit month and day are accepted; the refused dates test the year 1700,
            // slash separators, month 15 and 30 February.
            Assert.True(Util.IsValidDate("2008-1-5"));
            Assert.False(Util.IsValidDate("1700-01-01"));
            Assert.False(Util.IsValidDate("2008/01/05"));
            Assert.False(Util.IsValidDate("2008-15-05"));
            Assert.False(Util.IsValidDate("2008-02-30"));
            Assert.True(Util.IsValidEnName("abc1"));
            Assert.False(Util.IsValidEnName("123"));
            Assert.True(Util.IsValidUrl("http://www.example.com/a?b=1"));
            Assert.False(Util.IsValidUrl("ftp://example.com"));
        }

        [Fact]
        public void DigitRulesAllowEmptyText()
        {
            // Empty text counts as valid for the bank account and enterprise rules, and '*' passes
            // next to digits where a letter or '-' does not.
            Assert.True(Util.IsValidBankAccount(""));
            Assert.True(Util.IsValidBankAccount("6222*1"));
            Assert.False(Util.IsValidBankAccount("62a"));
            Assert.True(Util.IsValidSPCert("12*"));
            Assert.False(Util.IsValidSPCert("1-2"));
            Assert.True(Util.IsValidEnterpriseCert(""));
            // Thirteen digits pass where twelve fail, and a letter fails even at thirteen
            // characters.
            Assert.True(Util.IsValidEnterpriseCert("1234567890123"));
            Assert.False(Util.IsValidEnterpriseCert("123456789012"));
            Assert.False(Util.IsValidEnterpriseCert("123456789012a"));
        }

        [Fact]
        public void LengthsCountBytes()
        {
            // GetStrLength counts bytes, with each Chinese character taking two: "abc中文" is 3 +
            // 2×2 = 7.
            Assert.Equal(2, Util.GetStrLength("ab"));
            Assert.Equal(7, Util.GetStrLength("abc中文"));
            // GetStrEncoding cuts to a byte count. A limit of 5 on "abc中文" keeps abc (3 bytes)
            // plus 中 (2). A limit above the length returns the text whole, and 0 is expected to
            // return it uncut.
            Assert.Equal("abc", Util.GetStrEncoding("abcdef", 3));
            Assert.Equal("abc中", Util.GetStrEncoding("abc中文", 5));
            Assert.Equal("ab", Util.GetStrEncoding("ab", 5));
            Assert.Equal("abcdef", Util.GetStrEncoding("abcdef", 0));
        }
    }
}
