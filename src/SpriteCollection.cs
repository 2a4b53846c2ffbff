using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scriptable object reference for a list of sprites.
/// </summary>
[CreateAssetMenu]
public class SpriteCollection : ScriptableObject
{
    /// <summary>
    /// The list of sprites.
    /// </summary>
    public List<Sprite> sprites;
}
