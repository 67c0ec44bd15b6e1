// Stand-in for the LZMA SDK's SevenZip.CoderPropID and SevenZip.Compression.LZMA.Encoder/Decoder, with
// the members WebService.SevenZipHelper calls, handed on to SharpCompress's LZMA coder.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    /// <summary>
    /// The CoderPropID values follow the LZMA SDK order, but the Encoder below acts on only three
    /// of them.
    /// </summary>
    public enum CoderPropID
    {
        DefaultProp = 0, DictionarySize, UsedMemorySize, Order, BlockSize, PosStateBits, LitContextBits,
        LitPosBits, NumFastBytes, MatchFinder, MatchFinderCycles, NumPasses, Algorithm, NumThreads, EndMarker
    }
}

namespace SevenZip.Compression.LZMA
{
    public class Encoder
    {
        int dictionary = 1 << 22;
        int numFastBytes = 32;
        bool eos;

        LzmaEncoderProperties Properties() { return new LzmaEncoderProperties(eos, dictionary, numFastBytes); }

        // SharpCompress's coder takes the dictionary size, fast bytes and end marker; it keeps
        // lc=3, lp=0, pb=2 and the bt4 match finder, the values the callers pass.
        public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
        {
            for (int i = 0; i < propIDs.Length; i++)
            {
                if (propIDs[i] == CoderPropID.DictionarySize) dictionary = (int)properties[i];
                else if (propIDs[i] == CoderPropID.NumFastBytes) numFastBytes = (int)properties[i];
                else if (propIDs[i] == CoderPropID.EndMarker) eos = (bool)properties[i];
            }
        }

        public void WriteCoderProperties(Stream outStream)
        {
            using (LzmaStream s = LzmaStream.Create(Properties(), false, new MemoryStream()))
                outStream.Write(s.Properties, 0, s.Properties.Length);
        }

        /// <summary>
        /// inSize, outSize and progress are ignored here, while the LZMA SDK's encoder reports to a
        /// progress object that is not null.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, object progress)
        {
            MemoryStream coded = new MemoryStream();
            using (LzmaStream s = LzmaStream.Create(Properties(), false, coded))
                inStream.CopyTo(s);
            byte[] data = coded.ToArray();
            outStream.Write(data, 0, data.Length);
        }
    }

    public class Decoder
    {
        readonly SharpCompress.Compressors.LZMA.Decoder decoder = new SharpCompress.Compressors.LZMA.Decoder();

        public void SetDecoderProperties(byte[] properties) { decoder.SetDecoderProperties(properties); }

        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, object progress)
        {
            // Progress is always passed on as null, so unlike the LZMA SDK's decoder nothing is
            // reported to the caller's progress object.
            decoder.Code(inStream, outStream, inSize, outSize, null);
        }
    }
}
