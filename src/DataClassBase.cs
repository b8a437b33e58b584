/*
 * ScriptableObject base whose only content is a serialized integer data version field.
 */
using UnityEngine;

public class DataClassBase : ScriptableObject
{
    public int DATA_VERSION = 0;
}
