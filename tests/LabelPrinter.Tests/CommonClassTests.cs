/*
 * Unit tests for two CommonClass string helpers: the check for hexadecimal text and the
 * replacement of backslash-named ASCII control characters by the characters themselves.
 */
using LabelPrinter;
using Xunit;

namespace LabelPrinter.Tests
{
    public class CommonClassTests
    {
        [Fact]
        public void IsHexadecimal_AcceptsOnlyHexDigitsInEitherCase()
        {
            Assert.True(CommonClass.IsHexadecimal("09AFaf"));
            // An empty string is expected to count as hexadecimal.
            Assert.True(CommonClass.IsHexadecimal(""));
            Assert.False(CommonClass.IsHexadecimal("12G4"));
            Assert.False(CommonClass.IsHexadecimal("0x12"));
        }

        [Fact]
        public void FromASCIIcontrolcharacters_ReplacesTheNamedControlCharacters()
        {
            Assert.Equal("\u0001", CommonClass.fromASCIIcontrolcharacters("\\SOH"));
            // The name SO is expected to match at the front of \SOX, leaving X as plain text after
            // the 0x0E character.
            Assert.Equal("\u000eX", CommonClass.fromASCIIcontrolcharacters("\\SOX"));
            Assert.Equal("A\rB\n\u007f\u0000", CommonClass.fromASCIIcontrolcharacters("A\\CRB\\LF\\DEL\\NUL"));
            Assert.Equal("plain", CommonClass.fromASCIIcontrolcharacters("plain"));
        }
    }
}
