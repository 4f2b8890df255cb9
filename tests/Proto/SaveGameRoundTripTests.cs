using System;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Xunit;

namespace Tests.Proto
{
    public class SaveGameRoundTripTests
    {
        // A world's save: the base, world and game contexts and the manager data nested in them,
        // each filled in every field, written to bytes and read back.
        [Fact]
        public void SaveDataKeepsEveryFieldThroughBytes()
        {
            Type[] ary_pSaveTypes = typeof(RALREVAN.WB.WorldObjectData).Assembly.GetTypes()
                .Where(t => typeof(IMessage).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .ToArray();
            Assert.Contains(typeof(RALREVAN.WB.MiscContextData), ary_pSaveTypes);
            Assert.Contains(typeof(Game.GameContextData), ary_pSaveTypes);

            var lst_strLost = new System.Collections.Generic.List<string>();
            foreach (Type t in ary_pSaveTypes)
            {
                IMessage pSaved = (IMessage)Activator.CreateInstance(t);
                Fill(pSaved, 1, 0);
                IMessage pRead = pSaved.Descriptor.Parser.ParseFrom(pSaved.ToByteArray());
                foreach (FieldDescriptor pField in pSaved.Descriptor.Fields.InFieldNumberOrder())
                {
                    if (!Equals(pField.Accessor.GetValue(pSaved), pField.Accessor.GetValue(pRead)))
                    {
                        lst_strLost.Add(t.FullName + "." + pField.Name);
                    }
                }
                if (!pSaved.Equals(pRead) || pSaved.ToString() != pRead.ToString())
                {
                    lst_strLost.Add(t.FullName);
                }
            }
            Assert.True(lst_strLost.Count == 0, string.Join(", ", lst_strLost));
        }

        private static void Fill(IMessage pMessage, int iSeed, int iDepth)
        {
            foreach (FieldDescriptor pField in pMessage.Descriptor.Fields.InFieldNumberOrder())
            {
                int iValue = iSeed + pField.FieldNumber;
                if (pField.IsRepeated)
                {
                    var lst = (System.Collections.IList)pField.Accessor.GetValue(pMessage);
                    lst.Add(Value(pField, iValue, iDepth));
                    lst.Add(Value(pField, iValue + 1, iDepth));
                }
                else
                {
                    pField.Accessor.SetValue(pMessage, Value(pField, iValue, iDepth));
                }
            }
        }

        private static object Value(FieldDescriptor pField, int iValue, int iDepth)
        {
            switch (pField.FieldType)
            {
                case FieldType.Bool: return true;
                case FieldType.String: return "s" + iValue;
                case FieldType.Bytes: return ByteString.CopyFrom(new byte[] { (byte)iValue, 7 });
                case FieldType.Float: return iValue + 0.5f;
                case FieldType.Double: return iValue + 0.25;
                case FieldType.Int64: case FieldType.SInt64: case FieldType.SFixed64: return (long)iValue << 33;
                case FieldType.UInt64: case FieldType.Fixed64: return (ulong)iValue << 33;
                case FieldType.UInt32: case FieldType.Fixed32: return (uint)iValue;
                case FieldType.Enum: return Enum.ToObject(pField.EnumType.ClrType, pField.EnumType.Values.Last().Number);
                case FieldType.Message:
                    IMessage pNested = (IMessage)Activator.CreateInstance(pField.MessageType.ClrType);
                    if (iDepth < 4)
                    {
                        Fill(pNested, iValue, iDepth + 1);
                    }
                    return pField.MessageType.File.Package == "google.protobuf" && pField.MessageType.Name.EndsWith("Value")
                        ? pNested.Descriptor.Fields[1].Accessor.GetValue(pNested) : pNested;
                default: return iValue;
            }
        }
    }
}
