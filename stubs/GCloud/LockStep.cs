/*
 * Stand-in for the GCloud SDK's LockStep buffers, not the SDK's code: a buffer object writes its
 * fields to an ApolloBufferWriter and reads them back from an ApolloBufferReader over the bytes
 * that the writer gives. Values are little-endian; a list is its count (-1 for null) and strings.
 */
using System.Collections.Generic;
using System.IO;

namespace GCloud.LockStep
{
    public abstract class ApolloBufferBase
    {
        public abstract void WriteTo(ApolloBufferWriter writer);

        public abstract void ReadFrom(ApolloBufferReader reader);
    }

    public class ApolloBufferWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public ApolloBufferWriter()
        {
            writer = new BinaryWriter(stream);
        }

        public void Write(int value)
        {
            writer.Write(value);
        }

        public void Write(bool value)
        {
            writer.Write(value);
        }

        public void Write(List<string> value)
        {
            writer.Write(value == null ? -1 : value.Count);
            if (value == null) return;
            foreach (string item in value) writer.Write(item ?? string.Empty);
        }

        public byte[] GetBufferData()
        {
            writer.Flush();
            return stream.ToArray();
        }
    }

    public class ApolloBufferReader
    {
        readonly BinaryReader reader;

        public ApolloBufferReader(byte[] buffer)
        {
            reader = new BinaryReader(new MemoryStream(buffer));
        }

        public void Read(ref int value)
        {
            value = reader.ReadInt32();
        }

        public void Read(ref bool value)
        {
            value = reader.ReadBoolean();
        }

        public void Read(ref List<string> value)
        {
            int count = reader.ReadInt32();
            value = count < 0 ? null : new List<string>(count);
            for (int i = 0; i < count; i++) value.Add(reader.ReadString());
        }
    }

    public class LockStepResult
    {
    }

    public class FrameCollection
    {
    }
}
