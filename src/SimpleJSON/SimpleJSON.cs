/*
 * JSONData is the leaf node that holds one JSON scalar as a string. The typed constructors store
 * values through the As* setters, and ToString quotes and escapes the text. Serialize picks the
 * first binary tag whose type reproduces the text exactly. JSON.Parse passes straight through to
 * JSONNode.Parse.
 */
using UnityEngine;
using System.IO;

namespace SimpleJSON {
    public class JSONData : JSONNode {
        private string m_Data;

        public JSONData(string aData){
            m_Data = aData;
        }
        public JSONData(float aData) {
            AsFloat = aData;
        }
        public JSONData(double aData) {
            AsDouble = aData;
        }
        public JSONData(bool aData) {
            AsBool = aData;
        }
        public JSONData(int aData) {
            AsInt = aData;
        }

        public override string Value { 
            get { return m_Data;} 
            set { m_Data = value; }
        }
        public override string ToString() {
            return "\"" + Escape(m_Data) + "\"";
        }
        /// <summary>
        /// The prefix is ignored, so a scalar prints the same at any indentation.
        /// </summary>
        public override string ToString(string aPrefix) {
            return "\"" + Escape(m_Data) + "\"";
        }
        public override void Serialize(System.IO.BinaryWriter aWriter) {
            // Each test converts the value through a typed property into a fresh node and compares
            // that node's text with m_Data. The first exact match decides the tag, tried in the
            // order int, float, double, bool. Text that matches none of them is written as a plain
            // string.
            JSONData tmp = new JSONData("");
            
            tmp.AsInt = AsInt;
            if (tmp.m_Data == this.m_Data) {
                aWriter.Write((byte)JSONBinaryTag.IntValue);
                aWriter.Write(AsInt);
                return;
            }
            
            tmp.AsFloat = AsFloat;
            if (tmp.m_Data == this.m_Data) {
                aWriter.Write((byte)JSONBinaryTag.FloatValue);
                aWriter.Write(AsFloat);
                return;
            }
            
            tmp.AsDouble = AsDouble;
            if (tmp.m_Data == this.m_Data) {
                aWriter.Write((byte)JSONBinaryTag.DoubleValue);
                aWriter.Write(AsDouble);
                return;
            }
            
            tmp.AsBool = AsBool;
            if (tmp.m_Data == this.m_Data) {
                aWriter.Write((byte)JSONBinaryTag.BoolValue);
                aWriter.Write(AsBool);
                return;
            }
            
            aWriter.Write((byte)JSONBinaryTag.Value);
            aWriter.Write(m_Data);
        }
    } // End of JSONData

    public static class JSON {
        public static JSONNode Parse(string aJSON) {
            return JSONNode.Parse(aJSON);
        }
    }
}
