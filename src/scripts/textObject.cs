/*
 * Wraps a GameObject reference, which is stored when the object is constructed.
 */
using UnityEngine;

public class textObject
{
	GameObject thisObject;
    public textObject(GameObject thisObject)
    {
		this.thisObject = thisObject;
    }

}
