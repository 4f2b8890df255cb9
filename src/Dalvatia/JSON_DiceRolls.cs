/*
 * Loads recorded dice-roll animations from a SimpleJSON tree, where each named roll under
 * "AnimatedDiceRolls" is an array of frame sequences. Deserialize walks that object, and
 * ParseDiceFramesArray turns each roll into one sequence per outer element. ParseDiceFrames then
 * builds the JSON_DiceFrame objects, each reading a time and one position and rotation per die.
 */
using System;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.Util;
using UnityEngine;
using SimpleJSON;

namespace Dalvatia
{
    public class JSON_DiceRolls : JSON_BaseSimple
    {
        public Dictionary<string, JSON_DiceFrame[][]> AnimatedDiceRolls;

        public JSON_DiceRolls() { }

        public override void Deserialize(JSONNode pNode)
        {
            // The capacity passed in is the root node's member count, which only pre-sizes the
            // dictionary and does not limit how many rolls it can hold.
            AnimatedDiceRolls = new Dictionary<string, JSON_DiceFrame[][]>(pNode.Count);
            JSONClass diceRollClass = (JSONClass)pNode["AnimatedDiceRolls"];
            foreach (var pair in diceRollClass)
           {
               AnimatedDiceRolls.Add(pair.Key, ParseDiceFramesArray((JSONArray)pair.Value));
            }
        }

        /// <summary>
        /// The outer array becomes one JSON_DiceFrame[] per element; each element must be an array
        /// or the cast throws.
        /// </summary>
        JSON_DiceFrame[][] ParseDiceFramesArray(JSONArray pArray)
        {
            JSON_DiceFrame[][] result = new JSON_DiceFrame[pArray.Count][];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = ParseDiceFrames((JSONArray)pArray[i]);
            }
            return result;
        }

        JSON_DiceFrame[] ParseDiceFrames(JSONArray pArray)
        {
            JSON_DiceFrame[] result = new JSON_DiceFrame[pArray.Count];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = new JSON_DiceFrame();
                result[i].Deserialize(pArray[i]);
            }
            return result;
        }

        public class JSON_DiceFrame : JSON_BaseSimple 
        {
            public float Time;
            public JSON_PosRot[] Dice;

            public JSON_DiceFrame() { }

            public class JSON_PosRot : JSON_BaseSimple
            {
                /// <summary>
                /// Kept private and exposed only through the two getters, so callers can read these
                /// values but cannot set them.
                /// </summary>
                Vector3 vPosition;
                Quaternion qRotation;
                public JSON_PosRot() { }
                public Vector3 GetPosition()
                {
                    return vPosition;
                }
                public Quaternion GetRotation()
                {
                    return qRotation;
                }
                public override void Deserialize(JSONNode pNode)
                {
                    // Array elements fill the vector by component index: [1,2,3] gives x=1, y=2,
                    // z=3, and any component without an element stays 0.
                    JSONArray pos = (JSONArray)pNode["Position"];
                    for (int i = 0; i < pos.Count; ++i)
                    {
                        vPosition[i] = pos[i].AsFloat;
                    }
                    JSONArray rot = (JSONArray)pNode["Rotation"];
                    for (int i = 0; i < rot.Count; ++i)
                    {
                        // Elements map to the quaternion components x, y, z and w in that order;
                        // an empty array leaves all four at 0, not identity.
                        qRotation[i] = rot[i].AsFloat;
                    }
                }
            }

            public override void Deserialize(JSONNode pNode)
            {
                Time = pNode["Time"].AsFloat;
                JSONArray diceArray = (JSONArray)pNode["Dice"];
                JSON_PosRot[] dicePosRots = new JSON_PosRot[diceArray.Count];
                for (int i = 0; i < dicePosRots.Length; ++i)
                {
                    dicePosRots[i] = new JSON_PosRot();
                    dicePosRots[i].Deserialize((JSONClass)diceArray[i]);
                }
                Dice = dicePosRots;
            }
        }
    }
}
