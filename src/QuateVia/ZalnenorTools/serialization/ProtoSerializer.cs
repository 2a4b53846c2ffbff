/*
 * Turns objects into protobuf byte arrays and back through one shared SaveDataSerializer. Null
 * input is rejected before serializing or deserializing. A failed deserialization logs the data
 * length and where its trailing zero bytes begin, then rethrows.
 */
using System;
using System.IO;
using ProtoBuf;
using UnityEngine;

namespace QuateVia.ZalnenorTools.serialization
{
    public static class ProtoSerializer
    {
        /// <summary>
        /// Static, so every call in the process shares this one serializer instance.
        /// </summary>
        private static SaveDataSerializer _serializer = new SaveDataSerializer();

        public static SaveDataSerializer Serializer
        {
            get { return _serializer; }
        }

        public static byte[] SerializeProtoObject<T>(T obj)
        {
            if (obj == null)
            {
                throw new InvalidOperationException("Trying to serialize a null object of type " + typeof(T));
            }
            byte[] bytes;
            MemoryStream ms;
            using (ms = new MemoryStream())
            {
                _serializer.Serialize(ms, obj);
            }
            // MemoryStream.ToArray still works after the stream is disposed, so reading the buffer
            // outside the using block is valid.
            bytes = ms.ToArray();
            if (bytes == null)
            {
                throw new ProtoException("Failed to serialize " + obj);
            }
            return bytes;
        }

        public static T DeserializeProtoObject<T>(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ProtoException("Trying to deserialize null data");
            }
            using (var ms = new MemoryStream(bytes, 0, bytes.Length))
            {
                try
                {
                    return (T)_serializer.Deserialize(ms, null, typeof(T));
                }
                catch (Exception e)
                {
                    SendByteErrorInfo(bytes);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Same as the generic overload, for a type known only at run time.
        /// </summary>
        public static object DeserializeProtoObject(byte[] bytes, Type type)
        {
            if (bytes == null)
            {
                throw new ProtoException("Trying to deserialize null data");
            }
            using (var ms = new MemoryStream(bytes, 0, bytes.Length))
            {
                try
                {
                    return _serializer.Deserialize(ms, null, type);
                }
                catch (Exception e)
                {
                    SendByteErrorInfo(bytes);
                    throw e;
                }
            }
        }

        private static void SendByteErrorInfo(byte[] bytes)
        {
            // Scans back from the end and stops at the first nonzero byte, leaving the index where
            // the trailing run of zeros starts. Example: [5, 0, 0] gives 1, and data ending in a
            // nonzero byte gives -1.
            int firstZeroByte = -1;
            for (int i = bytes.Length - 1; i >= 0; i--)
            {
                var b = bytes[i];
                if (b == 0x00)
                {
                    firstZeroByte = i;
                }
                else
                {
                    break;
                }
            }
            UnityEngine.Debug.LogError(
                string.Format("DeserializeProtoObject failed, data length was {0}, zeroes since index {1}", bytes.Length, firstZeroByte));
        }
    }
}
