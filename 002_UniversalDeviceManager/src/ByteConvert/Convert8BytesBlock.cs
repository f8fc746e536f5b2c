/*
 * Gives one 16-byte block whose bytes can be read back as signed or unsigned integers, floats, a
 * double or a decimal, because every field overlays the same memory. Callers fill Byte0 upward
 * from a device buffer, either straight or through a byte order whose 4-bit nibbles give each
 * byte's source position, and then read a typed field. The Write methods run the same nibble map
 * backwards to put the block's bytes into a buffer. The 16 bytes are the only state, and no load
 * clears them first, so bytes from an earlier load stay in place unless Clear or a wider load
 * overwrites them.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;

namespace UniversalDeviceManager.ByteConvert {
  /// <summary>
  /// Explicit layout lets fields share offsets, and the struct is 16 bytes long, set both by Byte15
  /// and by Decimal0, which covers offsets 0 to 15.
  /// </summary>
  [Serializable]
	[StructLayout (LayoutKind.Explicit)]
	public struct Convert8BytesBlock {
      /// <summary>
      /// Byte0..Byte15 are the raw storage that every load and write method works on, and writing
      /// any one of them changes each typed field that covers its offset.
      /// </summary>
      [FieldOffset (0 )]
      public byte Byte0;
      [FieldOffset (1 )]
      public byte Byte1;
      [FieldOffset (2 )]
      public byte Byte2;
      [FieldOffset (3 )]
      public byte Byte3;
      [FieldOffset (4 )]
      public byte Byte4;
      [FieldOffset (5 )]
      public byte Byte5;
      [FieldOffset (6 )]
      public byte Byte6;
      [FieldOffset (7 )]
      public byte Byte7;
      [FieldOffset (8 )]
      public byte Byte8;
      [FieldOffset (9 )]
      public byte Byte9;
      [FieldOffset (10)]
      public byte Byte10;
      [FieldOffset (11)]
      public byte Byte11;
      [FieldOffset (12)]
      public byte Byte12;
      [FieldOffset (13)]
      public byte Byte13;
      [FieldOffset (14)]
      public byte Byte14;
      [FieldOffset (15)]
      public byte Byte15;

      /// <summary>
      /// Signed views of the same sixteen bytes, so a Byte0 of 0xFF reads as -1 through
      /// SignedByte0.
      /// </summary>
      [FieldOffset (0 )]
      public sbyte SignedByte0;
      [FieldOffset (1 )]
      public sbyte SignedByte1;
      [FieldOffset (2 )]
      public sbyte SignedByte2;
      [FieldOffset (3 )]
      public sbyte SignedByte3;
      [FieldOffset (4 )]
      public sbyte SignedByte4;
      [FieldOffset (5 )]
      public sbyte SignedByte5;
      [FieldOffset (6 )]
      public sbyte SignedByte6;
      [FieldOffset (7 )]
      public sbyte SignedByte7;
      [FieldOffset (8 )]
      public sbyte SignedByte8;
      [FieldOffset (9 )]
      public sbyte SignedByte9;
      [FieldOffset (10)]
      public sbyte SignedByte10;
      [FieldOffset (11)]
      public sbyte SignedByte11;
      [FieldOffset (12)]
      public sbyte SignedByte12;
      [FieldOffset (13)]
      public sbyte SignedByte13;
      [FieldOffset (14)]
      public sbyte SignedByte14;
      [FieldOffset (15)]
      public sbyte SignedByte15;

      /// <summary>
      /// The words cover only the first 8 bytes, two bytes each, and how Byte0 and Byte1 combine
      /// follows the host byte order: on a little-endian host, Byte0 = 0x34 and Byte1 = 0x12 give
      /// Word0 = 0x1234.
      /// </summary>
      [FieldOffset (0)]
      public ushort Word0;
      [FieldOffset (2)]
      public ushort Word1;
      [FieldOffset (4)]
      public ushort Word2;
      [FieldOffset (6)]
      public ushort Word3;

      /// <summary>
      /// The same two-byte slots read as signed, so Word0 = 0xFFFE reads as SignedWord0 = -2.
      /// </summary>
      [FieldOffset (0)]
      public short SignedWord0;
      [FieldOffset (2)]
      public short SignedWord1;
      [FieldOffset (4)]
      public short SignedWord2;
      [FieldOffset (6)]
      public short SignedWord3;

      /// <summary>
      /// Four-byte views: DWord0 holds Byte0..Byte3 and DWord1, starting at offset 4, holds
      /// Byte4..Byte7.
      /// </summary>
      [FieldOffset (0)]
      public uint  DWord0;
      [FieldOffset (4)]
      public uint  DWord1;

      /// <summary>
      /// Signed reading of the DWord slots, so DWord0 = 0xFFFFFFFF gives SignedDWord0 = -1.
      /// </summary>
      [FieldOffset (0)]
      public  int  SignedDWord0;
      [FieldOffset (4)]
      public  int  SignedDWord1;

      /// <summary>
      /// Float0 reinterprets the bits of DWord0 without any numeric conversion: on a little-endian
      /// host, bytes 00 00 80 3F in Byte0..Byte3 read as 1.0f.
      /// </summary>
      [FieldOffset (0)]
      public float Float0;
      [FieldOffset (4)]
      public float Float1;

      /// <summary>
      /// The eight-byte views all start at offset 0 and cover Byte0..Byte7, and Double0
      /// reinterprets the bits of QWord0 in the same way Float0 does for DWord0.
      /// </summary>
      [FieldOffset (0)]
      public ulong  QWord0;
      [FieldOffset (0)]
      public long   SignedQWord0;
      [FieldOffset (0)]
      public double Double0;
      /// <summary>
      /// Decimal0 spans all sixteen bytes, so it also depends on Byte8..Byte15, which the
      /// eight-byte and smaller loads leave untouched.
      /// </summary>
      [FieldOffset (0)]
      public decimal Decimal0;

      /// <summary>
      /// Only Byte0 changes, and the other fifteen bytes keep whatever an earlier load put there.
      /// </summary>
      public void LoadByte (byte [] data, int offset)
      {
         Byte0 = data [offset];
      }

      /// <summary>
      /// Picks the byte at offset + 1 only for BE2_21 and only when the array holds at least two
      /// bytes, and every other order takes the byte at offset. This way one byte is taken out of a
      /// two-byte register.
      /// </summary>
      public void LoadByteFromReg2 (byte [] data, int offset, BytesOrder bo)
      {
         uint val = 0;
         if ((bo == BytesOrder.BE2_21) && data.Length >= 2)
            val = 1;
         Byte0 = data [offset + val];
      }

      /// <summary>
      /// Maps each of the four listed orders to the index of one byte inside a four-byte register.
      /// Any order not listed keeps val at 0 and so reads the byte at offset.
      /// </summary>
      public void LoadByteFromReg4 (byte [] data, int offset, BytesOrder bo)
      {
         uint val = 0;
         switch (bo) {
            case BytesOrder.LE4_1234:
               val = 0;
               break;
            case BytesOrder.LE4_2143:
               val = 1;
               break;
            case BytesOrder.BE4_3412:
               val = 2;
               break;
            case BytesOrder.BE4_4321:
               val = 3;
               break;
         }
         Byte0 = data [offset + val];
      }

      /// <summary>
      /// Same idea for an eight-byte register, where the listed orders pick index 0, 1, 6 or 7. Any
      /// other order falls back to 0.
      /// </summary>
      public void LoadByteFromReg8 (byte [] data, int offset, BytesOrder bo)
      {
         uint val = 0;
         switch (bo) {
            case BytesOrder.LE8_12345678:
               val = 0;
               break;
            case BytesOrder.LE8_21436587:
               val = 1;
               break;
            case BytesOrder.BE8_78563412:
               val = 6;
               break;
            case BytesOrder.BE8_87654321:
               val = 7;
               break;
         }
         Byte0 = data [offset + val];
      }

      /// <summary>
      /// Same effect as LoadByte, with Byte1..Byte15 unchanged.
      /// </summary>
      public void LoadBytes1 (byte [] data, int offset)
      {
         Byte0 = data [offset];
      }

      /// <summary>
      /// Each 4-bit nibble of bytesPos, lowest first, is the position of a source byte relative to
      /// offset: Byte0 comes from nibble 0 and Byte1 from nibble 1. With bytesPos = 0x01, Byte0 =
      /// data[offset + 1] and Byte1 = data[offset], which swaps the pair, and with 0x10 the two
      /// bytes are copied in order.
      /// </summary>
      public void LoadBytes2 (byte [] data, int offset, uint bytesPos)
      {
         Byte0 = data [offset + ((bytesPos >> 0x00) & 0x0F)];
         Byte1 = data [offset + ((bytesPos >> 0x04) & 0x0F)];
      }

      /// <summary>
      /// Uses the numeric value of the enum member as the nibble map. Masking with 0xFF keeps just
      /// the two nibbles a two-byte load reads, so the result matches the uint overload given the
      /// same value.
      /// </summary>
      public void LoadBytes2 (byte [] data, int offset, BytesOrder bo)
      {
         uint bytesPos = 0xFF & (uint)bo;
         Byte0 = data [offset + ((bytesPos >> 0x00) & 0x0F)];
         Byte1 = data [offset + ((bytesPos >> 0x04) & 0x0F)];
      }

      /// <summary>
      /// Three nibbles map Byte0..Byte2. For example, bytesPos = 0x012 gives Byte0 = data[offset +
      /// 2], Byte1 = data[offset + 1] and Byte2 = data[offset], which reverses the three bytes.
      /// </summary>
      public void LoadBytes3 (byte [] data, int offset, uint bytesPos)
      {
         Byte0 = data [offset + ((bytesPos >> 0x00) & 0x0F)];
         Byte1 = data [offset + ((bytesPos >> 0x04) & 0x0F)];
         Byte2 = data [offset + ((bytesPos >> 0x08) & 0x0F)];
      }

      /// <summary>
      /// Only the four three-byte orders go through the nibble map directly. Any other order is
      /// handled as a two-byte order applied to a reply that may hold three bytes, in the else
      /// branch.
      /// </summary>
      public void LoadBytes3 (byte [] data, int offset, BytesOrder bo)
      {
         if (bo == BytesOrder.LE3_123 || bo == BytesOrder.LE3_213 || bo == BytesOrder.BE3_321 || bo == BytesOrder.BE3_312) {
            uint bytesPos = (uint)bo;
            Byte0 = data [offset + ((bytesPos >> 0x00) & 0x0F)];
            Byte1 = data [offset + ((bytesPos >> 0x04) & 0x0F)];
            Byte2 = data [offset + ((bytesPos >> 0x08) & 0x0F)];
         }
         else {
            // 3 data bytes were originally returned, but 1 byte is lost due to the incorrect parity.
            if (data [0] == 0) {
               // A zero first array byte is taken as a leading pad. The low byte of the order then
               // maps two bytes into Byte0 and Byte1 from a copy that lacks the pad, and Byte2
               // keeps its previous value.
               var ind = 0xFF & (uint)bo;
               // Skip(1).ToArray makes a new array one byte shorter and rebinds only the local
               // parameter, so the caller's buffer is unchanged and the indices below count from
               // the old data[1].
               data = data.Skip (1).ToArray ();
               Byte0 = data [offset + ((ind >> 0x00) & 0x0F)];
               Byte1 = data [offset + ((ind >> 0x04) & 0x0F)];
            }
            else if (bo == BytesOrder.LE2_12) {
               // With a nonzero first byte and LE2_12, all three bytes are copied in order from
               // the start of the array, and offset is not used here.
               Byte0 = data [0];
               Byte1 = data [1];
               Byte2 = data [2];
            }
            else if (bo == BytesOrder.BE2_21) {
               // BE2_21 reverses the same three bytes, so data[2] becomes the lowest byte. Any
               // other order reaching this point leaves Byte0..Byte2 as they were.
               Byte0 = data [2];
               Byte1 = data [1];
               Byte2 = data [0];
            }
         }
      }

      /// <summary>
      /// Inverse of LoadBytes2: Byte0 goes to the position in nibble 0 and Byte1 to the position in
      /// nibble 1, so loading and then writing with the same map restores the original layout. If
      /// both nibbles are equal, Byte1 overwrites Byte0.
      /// </summary>
      public void WriteBytes2 (byte [] data, int offset, uint bytesPos)
      {
         data [offset + ((bytesPos >> 0x00) & 0x0F)] = Byte0;
         data [offset + ((bytesPos >> 0x04) & 0x0F)] = Byte1;
      }

      /// <summary>
      /// The order value is not masked here as it is in LoadBytes2. Only the two lowest nibbles are
      /// read, though, so the effect is the same.
      /// </summary>
      public void WriteBytes2 (byte [] data, int offset, BytesOrder bo)
      {
         var bytesPos = (uint)bo;
         data [offset + ((bytesPos >> 0x00) & 0x0F)] = Byte0;
         data [offset + ((bytesPos >> 0x04) & 0x0F)] = Byte1;
      }

      /// <summary>
      /// Writes three bytes through the nibble map. With bytesPos = 0x012, Byte0 lands at offset +
      /// 2 and Byte2 at offset.
      /// </summary>
      public void WriteBytes3 (byte [] data, int offset, uint bytesPos)
      {
         data [offset + ((bytesPos >> 0x00) & 0x0F)] = Byte0;
         data [offset + ((bytesPos >> 0x04) & 0x0F)] = Byte1;
         data [offset + ((bytesPos >> 0x08) & 0x0F)] = Byte2;
      }

      /// <summary>
      /// Enum form of the three-byte write, reading nibbles 0 to 2 of the member's value.
      /// </summary>
      public void WriteBytes3 (byte [] data, int offset, BytesOrder bo)
      {
         var bytesPos = (uint)bo;
         data [offset + ((bytesPos >> 0x00) & 0x0F)] = Byte0;
         data [offset + ((bytesPos >> 0x04) & 0x0F)] = Byte1;
         data [offset + ((bytesPos >> 0x08) & 0x0F)] = Byte2;
      }

      /// <summary>
      /// Four nibbles give the sources of Byte0..Byte3, which back DWord0, SignedDWord0 and Float0.
      /// With a map of 0x0123 the four bytes are read in reverse, so a big-endian value in the
      /// buffer ends up in native order for DWord0 on a little-endian host.
      /// </summary>
      public void LoadBytes4 (byte [] data, int offset, BytesOrder bo)
      {
         uint bytesPos = (uint)bo;
         Byte0 = data [offset + ((bytesPos >> 0x00) & 0x0F)];
         Byte1 = data [offset + ((bytesPos >> 0x04) & 0x0F)];
         Byte2 = data [offset + ((bytesPos >> 0x08) & 0x0F)];
         Byte3 = data [offset + ((bytesPos >> 0x0C) & 0x0F)];
      }

      /// <summary>
      /// Same mapping as the enum overload, for a map that is built at run time.
      /// </summary>
      public void LoadBytes4 (byte [] data, int offset, uint bytesPos)
      {
         Byte0 = data [offset + ((bytesPos >> 0x00) & 0x0F)];
         Byte1 = data [offset + ((bytesPos >> 0x04) & 0x0F)];
         Byte2 = data [offset + ((bytesPos >> 0x08) & 0x0F)];
         Byte3 = data [offset + ((bytesPos >> 0x0C) & 0x0F)];
      }

      /// <summary>
      /// Scatters Byte0..Byte3 to the positions in the four low nibbles, and the rest of the buffer
      /// is not written.
      /// </summary>
      public void WriteBytes4 (byte [] data, int offset, BytesOrder bo)
      {
         uint bytesPos = (uint)bo;
         data [offset + ((bytesPos >> 0x00) & 0x0F)] = Byte0;
         data [offset + ((bytesPos >> 0x04) & 0x0F)] = Byte1;
         data [offset + ((bytesPos >> 0x08) & 0x0F)] = Byte2;
         data [offset + ((bytesPos >> 0x0C) & 0x0F)] = Byte3;
      }

      /// <summary>
      /// Uint form of the four-byte write, so the same map given to LoadBytes4 restores the buffer
      /// layout.
      /// </summary>
      public void WriteBytes4 (byte [] data, int offset, uint bytesPos)
      {
         data [offset + ((bytesPos >> 0x00) & 0x0F)] = Byte0;
         data [offset + ((bytesPos >> 0x04) & 0x0F)] = Byte1;
         data [offset + ((bytesPos >> 0x08) & 0x0F)] = Byte2;
         data [offset + ((bytesPos >> 0x0C) & 0x0F)] = Byte3;
      }

      /// <summary>
      /// Six nibbles, up to bit 23, map Byte0..Byte5. Byte6 and Byte7 keep their old values, so
      /// QWord0 holds just the 48-bit value only when those two were zero beforehand, for example
      /// after Clear.
      /// </summary>
      public void LoadBytes6 (byte [] data, int offset, BytesOrder bo)
      {
         uint bytesPos = (uint)bo;
         Byte0 = data [offset + ((bytesPos >> 0x00) & 0x0F)];
         Byte1 = data [offset + ((bytesPos >> 0x04) & 0x0F)];
         Byte2 = data [offset + ((bytesPos >> 0x08) & 0x0F)];
         Byte3 = data [offset + ((bytesPos >> 0x0C) & 0x0F)];
         Byte4 = data [offset + ((bytesPos >> 0x10) & 0x0F)];
         Byte5 = data [offset + ((bytesPos >> 0x14) & 0x0F)];
      }

      /// <summary>
      /// Uint form of the six-byte load, with the same nibble rule.
      /// </summary>
      public void LoadBytes6 (byte [] data, int offset, uint bytesPos)
      {
         Byte0 = data [offset + ((bytesPos >> 0x00) & 0x0F)];
         Byte1 = data [offset + ((bytesPos >> 0x04) & 0x0F)];
         Byte2 = data [offset + ((bytesPos >> 0x08) & 0x0F)];
         Byte3 = data [offset + ((bytesPos >> 0x0C) & 0x0F)];
         Byte4 = data [offset + ((bytesPos >> 0x10) & 0x0F)];
         Byte5 = data [offset + ((bytesPos >> 0x14) & 0x0F)];
      }

      /// <summary>
      /// Writes Byte0..Byte5 to the six positions named by the nibbles, and buffer bytes outside
      /// them stay as they were.
      /// </summary>
      public void WriteBytes6 (byte [] data, int offset, BytesOrder bo)
      {
         uint bytesPos = (uint)bo;
         data [offset + ((bytesPos >> 0x00) & 0x0F)] = Byte0;
         data [offset + ((bytesPos >> 0x04) & 0x0F)] = Byte1;
         data [offset + ((bytesPos >> 0x08) & 0x0F)] = Byte2;
         data [offset + ((bytesPos >> 0x0C) & 0x0F)] = Byte3;
         data [offset + ((bytesPos >> 0x10) & 0x0F)] = Byte4;
         data [offset + ((bytesPos >> 0x14) & 0x0F)] = Byte5;
      }

      /// <summary>
      /// Uint form of the six-byte write.
      /// </summary>
      public void WriteBytes6 (byte [] data, int offset, uint bytesPos)
      {
         data [offset + ((bytesPos >> 0x00) & 0x0F)] = Byte0;
         data [offset + ((bytesPos >> 0x04) & 0x0F)] = Byte1;
         data [offset + ((bytesPos >> 0x08) & 0x0F)] = Byte2;
         data [offset + ((bytesPos >> 0x0C) & 0x0F)] = Byte3;
         data [offset + ((bytesPos >> 0x10) & 0x0F)] = Byte4;
         data [offset + ((bytesPos >> 0x14) & 0x0F)] = Byte5;
      }

      /// <summary>
      /// Permutes data in place so that old byte i moves to offset + nibble i. The case is chosen
      /// by the total array length, not by a field size, and the source bytes are taken from the
      /// start of the copy. Lengths other than 2, 3, 4 or 8 leave data unchanged.
      /// </summary>
      public void ReorderBytes (byte [] data, int offset, BytesOrder bo)
      {
         uint bytesPos = (uint)bo;
         byte [] abuf = new byte [data.Length];
         // make copy
         Buffer.BlockCopy (data, 0, abuf, 0, abuf.Length);
         // The copy is needed because writing into data while reading from it would overwrite
         // bytes that have not moved yet. With a two-byte array and bytesPos = 0x01, data[1] gets
         // old data[0] and data[0] gets old data[1], which is a swap.
         switch (abuf.Length) {
            case 2: {
                  data [offset + ((bytesPos >> 0x00) & 0x0F)] = abuf [0];
                  data [offset + ((bytesPos >> 0x04) & 0x0F)] = abuf [1];
                  break;
               }
            case 3: {
                  data [offset + ((bytesPos >> 0x00) & 0x0F)] = abuf [0];
                  data [offset + ((bytesPos >> 0x04) & 0x0F)] = abuf [1];
                  data [offset + ((bytesPos >> 0x08) & 0x0F)] = abuf [2];
                  break;
               }
            case 4: {
                  data [offset + ((bytesPos >> 0x00) & 0x0F)] = abuf [0];
                  data [offset + ((bytesPos >> 0x04) & 0x0F)] = abuf [1];
                  data [offset + ((bytesPos >> 0x08) & 0x0F)] = abuf [2];
                  data [offset + ((bytesPos >> 0x0C) & 0x0F)] = abuf [3];
                  break;
               }
            case 8: {
                  data [offset + ((bytesPos >> 0x00) & 0x0F)] = abuf [0];
                  data [offset + ((bytesPos >> 0x04) & 0x0F)] = abuf [1];
                  data [offset + ((bytesPos >> 0x08) & 0x0F)] = abuf [2];
                  data [offset + ((bytesPos >> 0x0C) & 0x0F)] = abuf [3];
                  data [offset + ((bytesPos >> 0x10) & 0x0F)] = abuf [4];
                  data [offset + ((bytesPos >> 0x14) & 0x0F)] = abuf [5];
                  data [offset + ((bytesPos >> 0x18) & 0x0F)] = abuf [6];
                  data [offset + ((bytesPos >> 0x1C) & 0x0F)] = abuf [7];
                  break;
               }
         }
      }

      /// <summary>
      /// Copies eight bytes in buffer order with no reordering, so the value seen in QWord0 or
      /// Double0 follows the host byte order.
      /// </summary>
      public void LoadBytes8 (byte [] data, int offset)
      {
         Byte0 = data [offset];
         Byte1 = data [offset + 1];
         Byte2 = data [offset + 2];
         Byte3 = data [offset + 3];
         Byte4 = data [offset + 4];
         Byte5 = data [offset + 5];
         Byte6 = data [offset + 6];
         Byte7 = data [offset + 7];
      }

      /// <summary>
      /// Eight nibbles use all 32 bits of the order value. A value of 0x01234567 reverses the eight
      /// bytes, with Byte0 taken from offset + 7.
      /// </summary>
      public void LoadBytes8 (byte [] data, int offset, BytesOrder bo)
      {
         uint bytesPos = (uint)bo;
         Byte0 = data [offset + ((bytesPos >> 0x00) & 0x0F)];
         Byte1 = data [offset + ((bytesPos >> 0x04) & 0x0F)];
         Byte2 = data [offset + ((bytesPos >> 0x08) & 0x0F)];
         Byte3 = data [offset + ((bytesPos >> 0x0C) & 0x0F)];
         Byte4 = data [offset + ((bytesPos >> 0x10) & 0x0F)];
         Byte5 = data [offset + ((bytesPos >> 0x14) & 0x0F)];
         Byte6 = data [offset + ((bytesPos >> 0x18) & 0x0F)];
         Byte7 = data [offset + ((bytesPos >> 0x1C) & 0x0F)];
      }

      /// <summary>
      /// Uint form of the eight-byte load.
      /// </summary>
      public void LoadBytes8 (byte [] data, int offset, uint bytesPos)
      {
         Byte0 = data [offset + ((bytesPos >> 0x00) & 0x0F)];
         Byte1 = data [offset + ((bytesPos >> 0x04) & 0x0F)];
         Byte2 = data [offset + ((bytesPos >> 0x08) & 0x0F)];
         Byte3 = data [offset + ((bytesPos >> 0x0C) & 0x0F)];
         Byte4 = data [offset + ((bytesPos >> 0x10) & 0x0F)];
         Byte5 = data [offset + ((bytesPos >> 0x14) & 0x0F)];
         Byte6 = data [offset + ((bytesPos >> 0x18) & 0x0F)];
         Byte7 = data [offset + ((bytesPos >> 0x1C) & 0x0F)];
      }

      /// <summary>
      /// Inverse of LoadBytes8, writing Byte0..Byte7 to the positions in the eight nibbles.
      /// </summary>
      public void WriteBytes8 (byte [] data, int offset, BytesOrder bo)
      {
         uint bytesPos = (uint)bo;
         data [offset + ((bytesPos >> 0x00) & 0x0F)] = Byte0;
         data [offset + ((bytesPos >> 0x04) & 0x0F)] = Byte1;
         data [offset + ((bytesPos >> 0x08) & 0x0F)] = Byte2;
         data [offset + ((bytesPos >> 0x0C) & 0x0F)] = Byte3;
         data [offset + ((bytesPos >> 0x10) & 0x0F)] = Byte4;
         data [offset + ((bytesPos >> 0x14) & 0x0F)] = Byte5;
         data [offset + ((bytesPos >> 0x18) & 0x0F)] = Byte6;
         data [offset + ((bytesPos >> 0x1C) & 0x0F)] = Byte7;
      }

      /// <summary>
      /// Uint form of the eight-byte write.
      /// </summary>
      public void WriteBytes8 (byte [] data, int offset, uint bytesPos)
      {
         data [offset + ((bytesPos >> 0x00) & 0x0F)] = Byte0;
         data [offset + ((bytesPos >> 0x04) & 0x0F)] = Byte1;
         data [offset + ((bytesPos >> 0x08) & 0x0F)] = Byte2;
         data [offset + ((bytesPos >> 0x0C) & 0x0F)] = Byte3;
         data [offset + ((bytesPos >> 0x10) & 0x0F)] = Byte4;
         data [offset + ((bytesPos >> 0x14) & 0x0F)] = Byte5;
         data [offset + ((bytesPos >> 0x18) & 0x0F)] = Byte6;
         data [offset + ((bytesPos >> 0x1C) & 0x0F)] = Byte7;
      }

      /// <summary>
      /// Copies sixteen bytes in buffer order and so fills the whole block, including all the bits
      /// of Decimal0.
      /// </summary>
      public void LoadBytes16 (byte [] data, int offset)
      {
         Byte0 = data [offset];
         Byte1 = data [offset + 1];
         Byte2 = data [offset + 2];
         Byte3 = data [offset + 3];
         Byte4 = data [offset + 4];
         Byte5 = data [offset + 5];
         Byte6 = data [offset + 6];
         Byte7 = data [offset + 7];
         Byte8 = data [offset + 8];
         Byte9 = data [offset + 9];
         Byte10 = data [offset + 10];
         Byte11 = data [offset + 11];
         Byte12 = data [offset + 12];
         Byte13 = data [offset + 13];
         Byte14 = data [offset + 14];
         Byte15 = data [offset + 15];
      }

      public void LoadBytes16 (byte [] data, int offset, BytesOrder bo)
      {
         uint bytesPos = (uint)bo;
         Byte0 = data [offset + ((bytesPos >> 0x00) & 0x0F)];
         Byte1 = data [offset + ((bytesPos >> 0x04) & 0x0F)];
         Byte2 = data [offset + ((bytesPos >> 0x08) & 0x0F)];
         Byte3 = data [offset + ((bytesPos >> 0x0C) & 0x0F)];
         Byte4 = data [offset + ((bytesPos >> 0x10) & 0x0F)];
         Byte5 = data [offset + ((bytesPos >> 0x14) & 0x0F)];
         Byte6 = data [offset + ((bytesPos >> 0x18) & 0x0F)];
         Byte7 = data [offset + ((bytesPos >> 0x1C) & 0x0F)];
         Byte8 = data [offset + ((bytesPos >> 0x00) & 0x0F)];
         Byte9 = data [offset + ((bytesPos >> 0x04) & 0x0F)];
         Byte10 = data [offset + ((bytesPos >> 0x08) & 0x0F)];
         Byte11 = data [offset + ((bytesPos >> 0x0C) & 0x0F)];
         Byte12 = data [offset + ((bytesPos >> 0x10) & 0x0F)];
         Byte13 = data [offset + ((bytesPos >> 0x14) & 0x0F)];
         Byte14 = data [offset + ((bytesPos >> 0x18) & 0x0F)];
         Byte15 = data [offset + ((bytesPos >> 0x1C) & 0x0F)];
      }

      public void LoadBytes16 (byte [] data, int offset, uint bytesPos)
      {
         Byte0 = data [offset + ((bytesPos >> 0x00) & 0x0F)];
         Byte1 = data [offset + ((bytesPos >> 0x04) & 0x0F)];
         Byte2 = data [offset + ((bytesPos >> 0x08) & 0x0F)];
         Byte3 = data [offset + ((bytesPos >> 0x0C) & 0x0F)];
         Byte4 = data [offset + ((bytesPos >> 0x10) & 0x0F)];
         Byte5 = data [offset + ((bytesPos >> 0x14) & 0x0F)];
         Byte6 = data [offset + ((bytesPos >> 0x18) & 0x0F)];
         Byte7 = data [offset + ((bytesPos >> 0x1C) & 0x0F)];
         Byte8 = data [offset + ((bytesPos >> 0x00) & 0x0F)];
         Byte9 = data [offset + ((bytesPos >> 0x04) & 0x0F)];
         Byte10 = data [offset + ((bytesPos >> 0x08) & 0x0F)];
         Byte11 = data [offset + ((bytesPos >> 0x0C) & 0x0F)];
         Byte12 = data [offset + ((bytesPos >> 0x10) & 0x0F)];
         Byte13 = data [offset + ((bytesPos >> 0x14) & 0x0F)];
         Byte14 = data [offset + ((bytesPos >> 0x18) & 0x0F)];
         Byte15 = data [offset + ((bytesPos >> 0x1C) & 0x0F)];
      }

      public void WriteBytes16 (byte [] data, int offset, BytesOrder bo)
      {
         uint bytesPos = (uint)bo;
         data [offset + ((bytesPos >> 0x00) & 0x0F)] = Byte0;
         data [offset + ((bytesPos >> 0x04) & 0x0F)] = Byte1;
         data [offset + ((bytesPos >> 0x08) & 0x0F)] = Byte2;
         data [offset + ((bytesPos >> 0x0C) & 0x0F)] = Byte3;
         data [offset + ((bytesPos >> 0x10) & 0x0F)] = Byte4;
         data [offset + ((bytesPos >> 0x14) & 0x0F)] = Byte5;
         data [offset + ((bytesPos >> 0x18) & 0x0F)] = Byte6;
         data [offset + ((bytesPos >> 0x1C) & 0x0F)] = Byte7;
         data [offset + ((bytesPos >> 0x00) & 0x0F)] = Byte8;
         data [offset + ((bytesPos >> 0x04) & 0x0F)] = Byte9;
         data [offset + ((bytesPos >> 0x08) & 0x0F)] = Byte10;
         data [offset + ((bytesPos >> 0x0C) & 0x0F)] = Byte11;
         data [offset + ((bytesPos >> 0x10) & 0x0F)] = Byte12;
         data [offset + ((bytesPos >> 0x14) & 0x0F)] = Byte13;
         data [offset + ((bytesPos >> 0x18) & 0x0F)] = Byte14;
         data [offset + ((bytesPos >> 0x1C) & 0x0F)] = Byte15;
      }

      public void WriteBytes16 (byte [] data, int offset, uint bytesPos)
      {
         data [offset + ((bytesPos >> 0x00) & 0x0F)] = Byte0;
         data [offset + ((bytesPos >> 0x04) & 0x0F)] = Byte1;
         data [offset + ((bytesPos >> 0x08) & 0x0F)] = Byte2;
         data [offset + ((bytesPos >> 0x0C) & 0x0F)] = Byte3;
         data [offset + ((bytesPos >> 0x10) & 0x0F)] = Byte4;
         data [offset + ((bytesPos >> 0x14) & 0x0F)] = Byte5;
         data [offset + ((bytesPos >> 0x18) & 0x0F)] = Byte6;
         data [offset + ((bytesPos >> 0x1C) & 0x0F)] = Byte7;
         data [offset + ((bytesPos >> 0x00) & 0x0F)] = Byte8;
         data [offset + ((bytesPos >> 0x04) & 0x0F)] = Byte9;
         data [offset + ((bytesPos >> 0x08) & 0x0F)] = Byte10;
         data [offset + ((bytesPos >> 0x0C) & 0x0F)] = Byte11;
         data [offset + ((bytesPos >> 0x10) & 0x0F)] = Byte12;
         data [offset + ((bytesPos >> 0x14) & 0x0F)] = Byte13;
         data [offset + ((bytesPos >> 0x18) & 0x0F)] = Byte14;
         data [offset + ((bytesPos >> 0x1C) & 0x0F)] = Byte15;
      }

      /// <summary>
      /// Copies dataSize bytes from buf, starting at offset, into Byte0 upward in buffer order and
      /// returns true. Bytes above dataSize keep earlier values: after a 2-byte load that follows
      /// an 8-byte one, DWord0 still contains the old Byte2 and Byte3. offset is a local copy, so
      /// the caller's index does not move.
      /// </summary>
      public bool LoadBytes (byte [] buf, int offset, int dataSize)
      {
         switch (dataSize) {
            case 1:
               Byte0 = buf [offset];
               break;
            case 2:
               // Post-increment reads at the current index and then advances, so Byte1 comes from
               // the original offset + 1. The last read in each case needs no increment.
               Byte0 = buf [offset++];
               Byte1 = buf [offset];
               break;
            case 3:
               Byte0 = buf [offset++];
               Byte1 = buf [offset++];
               Byte2 = buf [offset];
               break;
            case 4:
               Byte0 = buf [offset++];
               Byte1 = buf [offset++];
               Byte2 = buf [offset++];
               Byte3 = buf [offset];
               break;
            case 5:
               Byte0 = buf [offset++];
               Byte1 = buf [offset++];
               Byte2 = buf [offset++];
               Byte3 = buf [offset++];
               Byte4 = buf [offset];
               break;
            case 6:
               Byte0 = buf [offset++];
               Byte1 = buf [offset++];
               Byte2 = buf [offset++];
               Byte3 = buf [offset++];
               Byte4 = buf [offset++];
               Byte5 = buf [offset];
               break;
            case 7:
               Byte0 = buf [offset++];
               Byte1 = buf [offset++];
               Byte2 = buf [offset++];
               Byte3 = buf [offset++];
               Byte4 = buf [offset++];
               Byte5 = buf [offset++];
               Byte6 = buf [offset];
               break;
            case 8:
               Byte0 = buf [offset++];
               Byte1 = buf [offset++];
               Byte2 = buf [offset++];
               Byte3 = buf [offset++];
               Byte4 = buf [offset++];
               Byte5 = buf [offset++];
               Byte6 = buf [offset++];
               Byte7 = buf [offset];
               break;
            case 9:
               Byte0 = buf [offset++];
               Byte1 = buf [offset++];
               Byte2 = buf [offset++];
               Byte3 = buf [offset++];
               Byte4 = buf [offset++];
               Byte5 = buf [offset++];
               Byte6 = buf [offset++];
               Byte7 = buf [offset++];
               Byte8 = buf [offset];
               break;
            case 10:
               Byte0 = buf [offset++];
               Byte1 = buf [offset++];
               Byte2 = buf [offset++];
               Byte3 = buf [offset++];
               Byte4 = buf [offset++];
               Byte5 = buf [offset++];
               Byte6 = buf [offset++];
               Byte7 = buf [offset++];
               Byte8 = buf [offset++];
               Byte9 = buf [offset];
               break;
            case 11:
               Byte0 = buf [offset++];
               Byte1 = buf [offset++];
               Byte2 = buf [offset++];
               Byte3 = buf [offset++];
               Byte4 = buf [offset++];
               Byte5 = buf [offset++];
               Byte6 = buf [offset++];
               Byte7 = buf [offset++];
               Byte8 = buf [offset++];
               Byte9 = buf [offset++];
               Byte10 = buf [offset];
               break;
            case 12:
               Byte0 = buf [offset++];
               Byte1 = buf [offset++];
               Byte2 = buf [offset++];
               Byte3 = buf [offset++];
               Byte4 = buf [offset++];
               Byte5 = buf [offset++];
               Byte6 = buf [offset++];
               Byte7 = buf [offset++];
               Byte8 = buf [offset++];
               Byte9 = buf [offset++];
               Byte10 = buf [offset++];
               Byte11 = buf [offset];
               break;
            case 13:
               Byte0 = buf [offset++];
               Byte1 = buf [offset++];
               Byte2 = buf [offset++];
               Byte3 = buf [offset++];
               Byte4 = buf [offset++];
               Byte5 = buf [offset++];
               Byte6 = buf [offset++];
               Byte7 = buf [offset++];
               Byte8 = buf [offset++];
               Byte9 = buf [offset++];
               Byte10 = buf [offset++];
               Byte11 = buf [offset++];
               Byte12 = buf [offset];
               break;
            case 14:
               Byte0 = buf [offset++];
               Byte1 = buf [offset++];
               Byte2 = buf [offset++];
               Byte3 = buf [offset++];
               Byte4 = buf [offset++];
               Byte5 = buf [offset++];
               Byte6 = buf [offset++];
               Byte7 = buf [offset++];
               Byte8 = buf [offset++];
               Byte9 = buf [offset++];
               Byte10 = buf [offset++];
               Byte11 = buf [offset++];
               Byte12 = buf [offset++];
               Byte13 = buf [offset];
               break;
            case 15:
               Byte0 = buf [offset++];
               Byte1 = buf [offset++];
               Byte2 = buf [offset++];
               Byte3 = buf [offset++];
               Byte4 = buf [offset++];
               Byte5 = buf [offset++];
               Byte6 = buf [offset++];
               Byte7 = buf [offset++];
               Byte8 = buf [offset++];
               Byte9 = buf [offset++];
               Byte10 = buf [offset++];
               Byte11 = buf [offset++];
               Byte12 = buf [offset++];
               Byte13 = buf [offset++];
               Byte14 = buf [offset];
               break;
            case 16:
               Byte0 = buf [offset++];
               Byte1 = buf [offset++];
               Byte2 = buf [offset++];
               Byte3 = buf [offset++];
               Byte4 = buf [offset++];
               Byte5 = buf [offset++];
               Byte6 = buf [offset++];
               Byte7 = buf [offset++];
               Byte8 = buf [offset++];
               Byte9 = buf [offset++];
               Byte10 = buf [offset++];
               Byte11 = buf [offset++];
               Byte12 = buf [offset++];
               Byte13 = buf [offset++];
               Byte14 = buf [offset++];
               Byte15 = buf [offset];
               break;
            // Zero, negative and sizes above 16 land here and change nothing.
            default:
               return false;
         }
         return true;
      }

      /// <summary>
      /// Returns a new array holding the first dataSize bytes of the block, low byte first, so
      /// ToArray(4) after an ordered LoadBytes4 gives the reordered bytes, not the buffer's
      /// original layout. Sizes outside 1..16 give null, so callers must check the result before
      /// they use it.
      /// </summary>
      public byte [] ToArray (int dataSize)
      {
         if (dataSize > 16 || dataSize < 1)
            return null;
         if (dataSize == 1)
            return new byte [] {
            Byte0
         };
         if (dataSize == 2)
            return new byte [] {
            Byte0,
            Byte1
         };
         if (dataSize == 3)
            return new byte [] {
            Byte0,
            Byte1,
            Byte2
         };
         if (dataSize == 4)
            return new byte [] {
            Byte0,
            Byte1,
            Byte2,
            Byte3
         };
         if (dataSize == 5)
            return new byte [] {
            Byte0,
            Byte1,
            Byte2,
            Byte3,
            Byte4
         };
         if (dataSize == 6)
            return new byte [] {
            Byte0,
            Byte1,
            Byte2,
            Byte3,
            Byte4,
            Byte5
         };
         if (dataSize == 7)
            return new byte [] {
            Byte0,
            Byte1,
            Byte2,
            Byte3,
            Byte4,
            Byte5,
            Byte6
         };
         if (dataSize == 8)
            return new byte [] {
            Byte0,
            Byte1,
            Byte2,
            Byte3,
            Byte4,
            Byte5,
            Byte6,
            Byte7
         };
         if (dataSize == 9)
            return new byte [] {
            Byte0,
            Byte1,
            Byte2,
            Byte3,
            Byte4,
            Byte5,
            Byte6,
            Byte7,
            Byte8
         };
         if (dataSize == 10)
            return new byte [] {
            Byte0,
            Byte1,
            Byte2,
            Byte3,
            Byte4,
            Byte5,
            Byte6,
            Byte7,
            Byte8,
            Byte9
         };
         if (dataSize == 11)
            return new byte [] {
            Byte0,
            Byte1,
            Byte2,
            Byte3,
            Byte4,
            Byte5,
            Byte6,
            Byte7,
            Byte8,
            Byte9,
            Byte10
         };
         if (dataSize == 12)
            return new byte [] {
            Byte0,
            Byte1,
            Byte2,
            Byte3,
            Byte4,
            Byte5,
            Byte6,
            Byte7,
            Byte8,
            Byte9,
            Byte10,
            Byte11
         };
         if (dataSize == 13)
            return new byte [] {
            Byte0,
            Byte1,
            Byte2,
            Byte3,
            Byte4,
            Byte5,
            Byte6,
            Byte7,
            Byte8,
            Byte9,
            Byte10,
            Byte11,
            Byte12
         };
         if (dataSize == 14)
            return new byte [] {
            Byte0,
            Byte1,
            Byte2,
            Byte3,
            Byte4,
            Byte5,
            Byte6,
            Byte7,
            Byte8,
            Byte9,
            Byte10,
            Byte11,
            Byte12,
            Byte13
         };
         if (dataSize == 15)
            return new byte [] {
            Byte0,
            Byte1,
            Byte2,
            Byte3,
            Byte4,
            Byte5,
            Byte6,
            Byte7,
            Byte8,
            Byte9,
            Byte10,
            Byte11,
            Byte12,
            Byte13,
            Byte14
         };
         if (dataSize == 16)
            return new byte [] {
            Byte0,
            Byte1,
            Byte2,
            Byte3,
            Byte4,
            Byte5,
            Byte6,
            Byte7,
            Byte8,
            Byte9,
            Byte10,
            Byte11,
            Byte12,
            Byte13,
            Byte14,
            Byte15
         };
         return null;
      }

      /// <summary>
      /// Zeroing the sixteen bytes also zeroes every overlaid view, so Word0, Float0, Double0 and
      /// Decimal0 all read 0 afterwards. Call it before a partial load when a wider field is to be
      /// read.
      /// </summary>
      public void Clear ()
      {
         Byte0 = 0;
         Byte1 = 0;
         Byte2 = 0;
         Byte3 = 0;
         Byte4 = 0;
         Byte5 = 0;
         Byte6 = 0;
         Byte7 = 0;
         Byte8 = 0;
         Byte9 = 0;
         Byte10 = 0;
         Byte11 = 0;
         Byte12 = 0;
         Byte13 = 0;
         Byte14 = 0;
         Byte15 = 0;
      }
   }
}
