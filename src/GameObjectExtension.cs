/*
 * Extension helpers that build a root-first hierarchy path for a GameObject, assign a layer to it
 * and all descendants (the name overload resolves the number first), and fetch a component from
 * its parent.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectExtension
{
    public static string GetPath( this GameObject go )
    {
        List<string> path = new List<string>();
        Transform t = go.transform;
        while( true )
        {
            path.Add( t.name );
            t = t.parent;
            if( t == null )
                break;
        }
        // Names were collected leaf to root, so reversing puts the root first: root "A" with child
        // "B" gives "/A/B".
        path.Reverse();
        return "/" + string.Join( "/", path.ToArray() );
    }

    public static void SetLayer( this GameObject go, int layerNumber )
    {
        // Passing true includes inactive descendants and the object itself.
        foreach( Transform trans in go.GetComponentsInChildren<Transform>( true ) )
        {
            trans.gameObject.layer = layerNumber;
        }
    }

    public static void SetLayer( this GameObject go, string layerName )
    {
        int layerNumber = LayerMask.NameToLayer( layerName );
        go.SetLayer( layerNumber );
    }

    public static T GetComponentInParent<T>( this GameObject go ) where T : Component
    {
        // Checks only the immediate parent, not this object or higher ancestors.
        return go.transform.parent.GetComponent<T>();
    }
}
