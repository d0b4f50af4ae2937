/*
 * Runs the batch's Cryptography methods through reflection and checks their outputs without any
 * folder setup.
 */
using Xunit;

namespace LogonLogoff.Tests
{
    public class CryptographyTests
    {
        [Fact]
        public void LedgerLineEncryptsToUpperHexAndDecryptsBack()
        {
            string line = "user1,2026/12/01 9:00:00";

            var cypher = (string)Batch.Call("Cryptography", "EncryptoStringWith3DES", line);

            // Upper-case hex pairs only, so the ciphertext fits on one ledger line.
            Assert.Matches("^([0-9A-F]{2})+$", cypher);
            Assert.Equal(line, Batch.Call("Cryptography", "DecryptoStringWith3DES", cypher));
        }

        [Fact]
        public void Base62ConvertsBothWaysAndRejectsForeignCharacters()
        {
            // 125 = 2 × 62 + 1, which gives the digits 2 and 1.
            Assert.Equal("21", Batch.Call("Cryptography", "Int64ToBase62", 125L));
            Assert.Equal(125L, Batch.Call("Cryptography", "Base62ToInt64", "21"));
            // '-' is not a base-62 digit, and the method reports that with -1 instead of throwing.
            Assert.Equal(-1L, Batch.Call("Cryptography", "Base62ToInt64", "2-"));
        }
    }
}
