/*
 * Holds elapsed game time and the game state for saving, using custom serialization under two
 * named keys.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;

[Serializable]
public class SaveData : ISerializable {
    public float gameTime;
    public GameState gameState;

    public SaveData() {}

    /// <summary>
    /// Reads the same keys GetObjectData writes; the names must match on both sides.
    /// </summary>
    public SaveData(SerializationInfo info, StreamingContext ctxt) {
        gameTime = (float)info.GetValue("gameTime", typeof(float));
        gameState = (GameState)info.GetValue("gameState", typeof(GameState));
    }

    public void GetObjectData(SerializationInfo info, StreamingContext ctxt) {
        info.AddValue("gameTime", gameTime);
        info.AddValue("gameState", gameState);
    }
}
