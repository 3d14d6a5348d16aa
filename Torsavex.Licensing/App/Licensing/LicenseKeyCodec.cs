/*
 * Builds and checks licence serials made of symbols from one alphabet. A serial has one symbol per
 * prefix byte, four symbols holding a version masked with the first prefix symbols, two symbols
 * per data byte, and five checksum symbols taken from a digest. EncodeKey produces that string,
 * and ValidateKey recomputes it from the same prefix and data. DecodeChecksum and FromHexString
 * read the version and the data back and assume a 16-symbol prefix, which gives 25 fixed symbols.
 * CollectHardwareData folds selected machine identifiers into a 16-byte value using the same
 * digest.
 */
using System;
using System.Text;
using Torsavex.Licensing;

namespace App.Licensing
{
    /// <summary>
    /// Provides methods for generating and validating serials
    /// </summary>
    internal static class LicenseKeyCodec
    {
        #region Private fields

        /// <summary>
        /// Every symbol written or parsed indexes into this string, and its length is the base of
        /// each number. It is read once, when the type initializes, through StringDecryptor.
        /// </summary>
        private static readonly string Alphabet = StringDecryptor.Decrypt(ResourceStrings.GetString(7712), 61197);
        /// <summary>
        /// An entry is chosen per prefix byte by that byte modulo the table length, so with four
        /// entries a byte of 5 uses the second entry.
        /// </summary>
        private static readonly int[] KeyTable =
        {
            0x11111111,
            0x22222222,
            0x33333333,
            0x44444444
        };

        #endregion

        #region Static methods

        /// <summary>
        /// Prefix must not be null, while null data counts as empty. The buffer the digest runs
        /// over holds each prefix and version symbol as its char cast to byte, but holds the data
        /// as its raw bytes, not as their symbols.
        /// </summary>
        public static string EncodeKey(int version, byte[] prefix, byte[] data)
        {
            StringBuilder result = new StringBuilder();
            int tableLength = KeyTable.Length;
            int alphabetLength = Alphabet.Length;

            if (data == null)
                data = new byte[0];

            byte[] buffer = new byte[prefix.Length + 4 + data.Length];
            // Each prefix byte is XORed with the four bytes of its table entry. The two ORed pairs
            // are then XORed together and reduced modulo the alphabet length to pick a symbol.
            for (int index = 0; index < prefix.Length; index++)
            {
                int value = prefix[index];
                int key = KeyTable[value % tableLength];
                int part0 = value ^ (key & 0xFF);
                int part1 = value ^ ((key >> 8) & 0xFF);
                int part2 = value ^ ((key >> 16) & 0xFF);
                int part3 = value ^ ((key >> 24) & 0xFF);
                char symbol = Alphabet[(byte) ((part0 | part1) ^ (part2 | part3)) % alphabetLength];
                buffer[index] = (byte) symbol;
                result.Append(symbol);
            }

            // The mask is taken before the version is written, so it covers only the first four
            // prefix symbols, and a prefix shorter than four leaves zero bytes in it.
            // DecodeChecksum rebuilds the same mask from the serial's first four chars.
            int mask = BitConverter.ToInt32(buffer, 0) & 0xFFFFF; // Keep the lower 20 bits only
            // The masked version is padded on the left with the alphabet's first symbol. Only the
            // first four symbols are copied, so the masked value must fit in four digits of the
            // alphabet's base.
            string versionText = BaseConverter.ToBaseString(version ^ mask, Alphabet).PadLeft(4, Alphabet[0]); // Hide the version

            for (int offset = 0; offset < 4; offset++)
            {
                char symbol = versionText[offset];
                buffer[prefix.Length + offset] = (byte) symbol;
                result.Append(symbol);
            }

            for (int offset = 0; offset < data.Length; offset++)
            {
                byte value = data[offset];
                buffer[prefix.Length + 4 + offset] = value;
                // A byte becomes two symbols when the alphabet has at least 16 symbols; padding
                // only ever lengthens, so a shorter alphabet would give some bytes three symbols.
                string text = BaseConverter.ToBaseString(value, Alphabet).PadLeft(2, Alphabet[0]);
                result.Append(text);
            }

            // The same constructor argument appears in ValidateKey and HashComponents. The five
            // symbols come from digest bytes 0, 4, 9, 13 and 15 in this order, because ValidateKey
            // compares them with the last five chars.
            GuidGenerator digester = new GuidGenerator(531495873);
            byte[] hash = digester.ComputeHash(buffer, 0, buffer.Length);

            result.Append(Alphabet[hash[0] % alphabetLength]);
            result.Append(Alphabet[hash[4] % alphabetLength]);
            result.Append(Alphabet[hash[9] % alphabetLength]);
            result.Append(Alphabet[hash[13] % alphabetLength]);
            result.Append(Alphabet[hash[15] % alphabetLength]);

            return result.ToString();
        }

        /// <summary>
        /// Strips a resource-defined string, then reads the four symbols at positions 16 to 19 and
        /// unmasks them with the first four symbols. This recovers the version EncodeKey wrote when
        /// the prefix had 16 bytes. Returns -1 for a serial under 25 symbols or for version symbols
        /// that fail to parse.
        /// </summary>
        public static int DecodeChecksum(string serial)
        {
            serial = serial.Replace(StringDecryptor.Decrypt(ResourceStrings.GetString(352), 63090), string.Empty);
            if (serial.Length < 25)
                return -1;

            byte[] prefix = new byte[4];
            for (int index = 0; index < 4; index++)
            {
                char symbol = serial[index];
                prefix[index] = (byte) symbol;
            }

            int mask = BitConverter.ToInt32(prefix, 0) & 0xFFFFF;

            int value;
            if (!BaseConverter.TryParseBase(serial.Substring(16, 4), Alphabet, out value))
                return -1;

            return value ^ mask;
        }

        /// <summary>
        /// Reads data in the alphabet's base, not in hexadecimal, from the pairs between the 20
        /// leading symbols and the 5 checksum symbols. A 29-symbol serial gives 4 symbols and so
        /// two bytes. A zero or odd remainder gives an empty array, and a pair that fails to parse
        /// leaves a zero byte.
        /// </summary>
        public static byte[] FromHexString(string serial)
        {
            serial = serial.Replace(StringDecryptor.Decrypt(ResourceStrings.GetString(380), 59194), string.Empty);

            int dataLength = serial.Length - 25;
            if (dataLength <= 0 || dataLength % 2 != 0)
                return new byte[0];

            byte[] data = new byte[dataLength / 2];
            string text = serial.Substring(20, dataLength);
            for (int index = 0; index < text.Length; index += 2)
            {
                int value;
                if (!BaseConverter.TryParseBase(text.Substring(index, 2), Alphabet, out value))
                    continue;

                data[index / 2] = (byte) value;
            }

            return data;
        }

        /// <summary>
        /// Returns true only when the serial's first symbols match those derived from prefix and
        /// its last five match a digest over those symbols, the serial's four version symbols and
        /// the given data. The data symbols inside the serial are never read, so the caller must
        /// pass the data that was encoded.
        /// </summary>
        public static bool ValidateKey(string serial, byte[] prefix, byte[] data)
        {
            serial = serial.Replace(StringDecryptor.Decrypt(ResourceStrings.GetString(376), 59817), string.Empty);
            if (serial.Length < 25)
                return false;

            if (data == null)
                data = new byte[0];

            int tableLength = KeyTable.Length;
            int alphabetLength = Alphabet.Length;

            byte[] buffer = new byte[prefix.Length + 4 + data.Length];
            for (int index = 0; index < prefix.Length; index++)
            {
                int value = prefix[index];
                int key = KeyTable[value % tableLength];
                int part0 = value ^ (key & 0xFF);
                int part1 = value ^ ((key >> 8) & 0xFF);
                int part2 = value ^ ((key >> 16) & 0xFF);
                int part3 = value ^ ((key >> 24) & 0xFF);
                char symbol = Alphabet[(byte) ((part0 | part1) ^ (part2 | part3)) % alphabetLength];
                if (symbol != serial[index])
                    return false; // Invalid prefix!

                buffer[index] = (byte) symbol;
            }

            for (int offset = 0; offset < 4; offset++)
            {
                buffer[prefix.Length + offset] = (byte) serial[prefix.Length + offset];
            }

            for (int offset = 0; offset < data.Length; offset++)
            {
                buffer[prefix.Length + 4 + offset] = data[offset];
            }

            GuidGenerator digester = new GuidGenerator(531495873);
            byte[] hash = digester.ComputeHash(buffer, 0, buffer.Length);

            int length = serial.Length;
            if (Alphabet[hash[0] % alphabetLength] != serial[length - 5])
                return false;
            if (Alphabet[hash[4] % alphabetLength] != serial[length - 4])
                return false;
            if (Alphabet[hash[9] % alphabetLength] != serial[length - 3])
                return false;
            if (Alphabet[hash[13] % alphabetLength] != serial[length - 2])
                return false;
            if (Alphabet[hash[15] % alphabetLength] != serial[length - 1])
                return false;

            return true;
        }

        /// <summary>
        /// Joins groups of groupLength chars with '-', and the last group keeps whatever remains:
        /// "ABCDEFGHIJ" with 4 gives "ABCD-EFGH-IJ". An empty serial gives an empty string, and 0
        /// returns the serial unchanged.
        /// </summary>
        public static string InsertSeparators(string serial, int groupLength)
        {
            if (serial == null)
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(372), 59864));

            if (groupLength < 0)
                throw new ArgumentOutOfRangeException(StringDecryptor.Decrypt(ResourceStrings.GetString(330), 58111), StringDecryptor.Decrypt(ResourceStrings.GetString(302), 61222));

            if (groupLength == 0)
                return serial;

            StringBuilder result = new StringBuilder();
            int length = serial.Length; int position = 0;

            while (position < length)
            {
                if (position != 0)
                    result.Append('-');

                if (position + groupLength < length)
                    result.Append(serial.Substring(position, groupLength));
                else
                    result.Append(serial.Substring(position, length - position));

                position += groupLength;
            }

            return result.ToString();
        }

        /// <summary>
        /// Reads each selected component in a fixed order: CPU, Ethernet, disk, motherboard, BIOS,
        /// system name. It throws InvalidOperationException as soon as a selected component comes
        /// back empty. Ethernet and disk add every entry they list. With no component selected, the
        /// result is 16 zero bytes.
        /// </summary>
        public static byte[] CollectHardwareData(ISystemInformation system, HardwareComponents components, byte[] salt)
        {
            System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
            string value = null;

            if ((components & HardwareComponents.Cpu) == HardwareComponents.Cpu)
            {
                value = system.ProcessorId;
                if (value.Length == 0)
                    throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(251), 57433));

                values.Add(value);
            }

            if ((components & HardwareComponents.Ethernet) == HardwareComponents.Ethernet)
            {
                string[] cards = system.EthernetCards;
                if (cards.Length == 0)
                    throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(158), 59101));

                values.AddRange(cards);
            }

            if ((components & HardwareComponents.Disk) == HardwareComponents.Disk)
            {
                string[] disks = system.DiskSerialNumbers;
                if (disks.Length == 0)
                    throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(8180), 58153));

                values.AddRange(disks);
            }

            if ((components & HardwareComponents.Motherboard) == HardwareComponents.Motherboard)
            {
                string motherboard = system.MotherboardSerialNumber;
                if (motherboard.Length == 0)
                    throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(8035), 60920));

                values.Add(motherboard);
            }

            if ((components & HardwareComponents.Bios) == HardwareComponents.Bios)
            {
                string bios = system.BiosSerialNumber;
                if (bios.Length == 0)
                    throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(7912), 58791));

                values.Add(bios);
            }

            if ((components & HardwareComponents.SystemName) == HardwareComponents.SystemName)
            {
                value = system.SystemName;
                if (value.Length == 0)
                    throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(7812), 63099));

                values.Add(value);
            }

            return HashComponents(values.ToArray(), salt);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Hashes the salt followed by each value's UTF-8 bytes and XORs the digests into one
        /// 16-byte result. If each digest depends only on its input, the order does not matter and
        /// two equal values cancel out.
        /// </summary>
        private static byte[] HashComponents(string[] components, byte[] salt)
        {
            byte[] result = new byte[16];
            salt = salt ?? new byte[0];

            GuidGenerator digester = new GuidGenerator(531495873);

            for (int index = 0; index < components.Length; index++)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(components[index]);
                bytes = Concat(salt, bytes);
                byte[] hash = digester.ComputeHash(bytes, 0, bytes.Length);
                result = Xor(result, hash);
            }

            return result;
        }

        /// <summary>
        /// Changes target in place and also returns it; other must be at least as long as target.
        /// </summary>
        private static byte[] Xor(byte[] target, byte[] other)
        {
            for (int index = 0; index < target.Length; index++)
                target[index] ^= other[index];

            return target;
        }

        private static byte[] Concat(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            first.CopyTo(result, 0);
            second.CopyTo(result, first.Length);
            return result;
        }

        #endregion
    }
}
