// Replaces the Photon client library (ExitGames.Client.Photon): the wire format, shared with the game server stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Frames are a 4-byte little-endian length followed by a message; a message starts with its kind.
    /// Init: application name. Request: code, parameters. Response: code, return code, debug message,
    /// parameters. Event: code, parameters. Ping: client time. Pong: client time echoed, server time.
    /// Values are a type tag and a body; enums travel as their underlying integer type.
    /// </summary>
    public static class Protocol
    {
        public const byte InitMessage = 1;
        public const byte RequestMessage = 2;
        public const byte ResponseMessage = 3;
        public const byte EventMessage = 4;
        public const byte PingMessage = 5;
        public const byte PongMessage = 6;

        private const int MaxFrameLength = 64 * 1024 * 1024;

        private const byte NullTag = 0;
        private const byte BoolTag = 1;
        private const byte ByteTag = 2;
        private const byte ShortTag = 3;
        private const byte IntTag = 4;
        private const byte LongTag = 5;
        private const byte FloatTag = 6;
        private const byte DoubleTag = 7;
        private const byte StringTag = 8;
        private const byte ObjectTag = 9;
        private const byte ArrayTag = 10;
        private const byte DictionaryTag = 11;
        private const byte HashtableTag = 12;

        #region Frames

        public static void WriteFrame(Stream stream, byte[] message)
        {
            var frame = new byte[4 + message.Length];
            BitConverter.TryWriteBytes(new Span<byte>(frame, 0, 4), message.Length);
            Buffer.BlockCopy(message, 0, frame, 4, message.Length);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        /// <summary>
        /// The next message, or null when the stream ends cleanly before a frame.
        /// </summary>
        public static byte[] ReadFrame(Stream stream)
        {
            var header = new byte[4];
            if (!ReadFully(stream, header, true))
            {
                return null;
            }

            int length = BitConverter.ToInt32(header, 0);
            if (length < 1 || length > MaxFrameLength)
            {
                throw new InvalidDataException("Bad frame length " + length);
            }

            var message = new byte[length];
            ReadFully(stream, message, false);
            return message;
        }

        private static bool ReadFully(Stream stream, byte[] buffer, bool endAllowed)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                {
                    if (read == 0 && endAllowed)
                    {
                        return false;
                    }

                    throw new EndOfStreamException();
                }

                read += n;
            }

            return true;
        }

        #endregion

        #region Messages

        public static byte KindOf(byte[] message)
        {
            return message[0];
        }

        public static byte[] EncodeInit(string applicationName)
        {
            return Encode(InitMessage, w => w.Write(applicationName ?? string.Empty));
        }

        public static string DecodeInit(byte[] message)
        {
            return Reader(message, InitMessage).ReadString();
        }

        public static byte[] EncodeRequest(OperationRequest request)
        {
            return Encode(RequestMessage, w =>
            {
                w.Write(request.OperationCode);
                WriteParameters(w, request.Parameters);
            });
        }

        public static OperationRequest DecodeRequest(byte[] message)
        {
            var r = Reader(message, RequestMessage);
            return new OperationRequest { OperationCode = r.ReadByte(), Parameters = ReadParameters(r) };
        }

        public static byte[] EncodeResponse(OperationResponse response)
        {
            return Encode(ResponseMessage, w =>
            {
                w.Write(response.OperationCode);
                w.Write(response.ReturnCode);
                Serialize(w, response.DebugMessage);
                WriteParameters(w, response.Parameters);
            });
        }

        public static OperationResponse DecodeResponse(byte[] message)
        {
            var r = Reader(message, ResponseMessage);
            return new OperationResponse
            {
                OperationCode = r.ReadByte(),
                ReturnCode = r.ReadInt16(),
                DebugMessage = (string)Deserialize(r),
                Parameters = ReadParameters(r)
            };
        }

        public static byte[] EncodeEvent(EventData eventData)
        {
            return Encode(EventMessage, w =>
            {
                w.Write(eventData.Code);
                WriteParameters(w, eventData.Parameters);
            });
        }

        public static EventData DecodeEvent(byte[] message)
        {
            var r = Reader(message, EventMessage);
            return new EventData { Code = r.ReadByte(), Parameters = ReadParameters(r) };
        }

        public static byte[] EncodePing(int clientTime)
        {
            return Encode(PingMessage, w => w.Write(clientTime));
        }

        public static int DecodePing(byte[] message)
        {
            return Reader(message, PingMessage).ReadInt32();
        }

        /// <summary>
        /// The server's answer to a ping: the ping's client time and the server's clock in milliseconds.
        /// </summary>
        public static byte[] EncodePong(int clientTime, int serverTime)
        {
            return Encode(PongMessage, w =>
            {
                w.Write(clientTime);
                w.Write(serverTime);
            });
        }

        public static void DecodePong(byte[] message, out int clientTime, out int serverTime)
        {
            var r = Reader(message, PongMessage);
            clientTime = r.ReadInt32();
            serverTime = r.ReadInt32();
        }

        private static byte[] Encode(byte kind, Action<BinaryWriter> body)
        {
            var stream = new MemoryStream();
            using (var w = new BinaryWriter(stream, Encoding.UTF8))
            {
                w.Write(kind);
                body(w);
            }

            return stream.ToArray();
        }

        private static BinaryReader Reader(byte[] message, byte kind)
        {
            if (message[0] != kind)
            {
                throw new InvalidDataException("Message kind " + message[0] + " is not " + kind);
            }

            return new BinaryReader(new MemoryStream(message, 1, message.Length - 1), Encoding.UTF8);
        }

        private static void WriteParameters(BinaryWriter w, Dictionary<byte, object> parameters)
        {
            w.Write(parameters == null ? 0 : parameters.Count);
            if (parameters != null)
            {
                foreach (var pair in parameters)
                {
                    w.Write(pair.Key);
                    Serialize(w, pair.Value);
                }
            }
        }

        private static Dictionary<byte, object> ReadParameters(BinaryReader r)
        {
            int count = r.ReadInt32();
            var parameters = new Dictionary<byte, object>(count);
            for (int i = 0; i < count; i++)
            {
                byte key = r.ReadByte();
                parameters[key] = Deserialize(r);
            }

            return parameters;
        }

        #endregion

        #region Values

        /// <summary>
        /// Writes null, bool, byte, short, int, long, float, double, string, an enum (as its integer),
        /// a one-dimensional array, Dictionary&lt;K,V&gt; or Hashtable of these, nested as deep as needed.
        /// </summary>
        public static void Serialize(BinaryWriter w, object value)
        {
            if (value == null)
            {
                w.Write(NullTag);
                return;
            }

            Type type = WireType(value.GetType());
            WriteType(w, type);
            WriteBody(w, type, value);
        }

        public static object Deserialize(BinaryReader r)
        {
            byte tag = r.ReadByte();
            if (tag == NullTag)
            {
                return null;
            }

            Type type = ReadType(r, tag);
            return ReadBody(r, type);
        }

        private static Type WireType(Type type)
        {
            return type.IsEnum ? Enum.GetUnderlyingType(type) : type;
        }

        private static void WriteType(BinaryWriter w, Type type)
        {
            type = WireType(type);
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                w.Write(ArrayTag);
                WriteType(w, type.GetElementType());
                return;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                Type[] arguments = type.GetGenericArguments();
                w.Write(DictionaryTag);
                WriteType(w, arguments[0]);
                WriteType(w, arguments[1]);
                return;
            }

            w.Write(TagOf(type));
        }

        private static byte TagOf(Type type)
        {
            if (type == typeof(object)) return ObjectTag;
            if (type == typeof(Hashtable)) return HashtableTag;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return BoolTag;
                case TypeCode.Byte: return ByteTag;
                case TypeCode.Int16: return ShortTag;
                case TypeCode.Int32: return IntTag;
                case TypeCode.Int64: return LongTag;
                case TypeCode.Single: return FloatTag;
                case TypeCode.Double: return DoubleTag;
                case TypeCode.String: return StringTag;
            }

            // Any type outside the fixed list ends here with an ArgumentException, because this
            // stub has no table of custom types. The Photon client library is different: it also
            // serializes types registered through PhotonPeer.RegisterType.
            throw new ArgumentException("Photon cannot serialize type " + type);
        }

        private static Type ReadType(BinaryReader r, byte tag)
        {
            switch (tag)
            {
                case BoolTag: return typeof(bool);
                case ByteTag: return typeof(byte);
                case ShortTag: return typeof(short);
                case IntTag: return typeof(int);
                case LongTag: return typeof(long);
                case FloatTag: return typeof(float);
                case DoubleTag: return typeof(double);
                case StringTag: return typeof(string);
                case ObjectTag: return typeof(object);
                case HashtableTag: return typeof(Hashtable);
                case ArrayTag: return ReadType(r, r.ReadByte()).MakeArrayType();
                case DictionaryTag:
                    Type key = ReadType(r, r.ReadByte());
                    Type value = ReadType(r, r.ReadByte());
                    return typeof(Dictionary<,>).MakeGenericType(key, value);
            }

            throw new InvalidDataException("Unknown type tag " + tag);
        }

        /// <summary>
        /// Elements of a primitive type are written bare; all other elements, keys and values carry a tag.
        /// </summary>
        private static void WriteBody(BinaryWriter w, Type type, object value)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: w.Write(Convert.ToBoolean(value)); return;
                case TypeCode.Byte: w.Write(Convert.ToByte(value)); return;
                case TypeCode.Int16: w.Write(Convert.ToInt16(value)); return;
                case TypeCode.Int32: w.Write(Convert.ToInt32(value)); return;
                case TypeCode.Int64: w.Write(Convert.ToInt64(value)); return;
                case TypeCode.Single: w.Write(Convert.ToSingle(value)); return;
                case TypeCode.Double: w.Write(Convert.ToDouble(value)); return;
                case TypeCode.String: w.Write((string)value); return;
            }

            if (type.IsArray)
            {
                var array = (Array)value;
                Type element = WireType(type.GetElementType());
                w.Write(array.Length);
                foreach (object item in array)
                {
                    if (element.IsPrimitive)
                    {
                        WriteBody(w, element, item);
                    }
                    else
                    {
                        Serialize(w, item);
                    }
                }

                return;
            }

            // Dictionary<K,V> and Hashtable
            var dictionary = (IDictionary)value;
            w.Write(dictionary.Count);
            foreach (DictionaryEntry entry in dictionary)
            {
                Serialize(w, entry.Key);
                Serialize(w, entry.Value);
            }
        }

        private static object ReadBody(BinaryReader r, Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return r.ReadBoolean();
                case TypeCode.Byte: return r.ReadByte();
                case TypeCode.Int16: return r.ReadInt16();
                case TypeCode.Int32: return r.ReadInt32();
                case TypeCode.Int64: return r.ReadInt64();
                case TypeCode.Single: return r.ReadSingle();
                case TypeCode.Double: return r.ReadDouble();
                case TypeCode.String: return r.ReadString();
            }

            if (type == typeof(object))
            {
                throw new InvalidDataException("A value of type object carries its own tag");
            }

            int count = r.ReadInt32();
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                Array array = Array.CreateInstance(element, count);
                for (int i = 0; i < count; i++)
                {
                    array.SetValue(element.IsPrimitive ? ReadBody(r, element) : Deserialize(r), i);
                }

                return array;
            }

            var dictionary = (IDictionary)Activator.CreateInstance(type);
            for (int i = 0; i < count; i++)
            {
                object key = Deserialize(r);
                dictionary[key] = Deserialize(r);
            }

            return dictionary;
        }

        #endregion
    }
}
