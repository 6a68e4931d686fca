/*
 * Property attribute carrying an asset type, which is UnityEngine.Object unless another is given.
 */
using UnityEngine;
using System;

public class SE9ResourcePathAttribute : PropertyAttribute
{
	public Type type;

    public SE9ResourcePathAttribute() : this(typeof(UnityEngine.Object)) {
    }

	public SE9ResourcePathAttribute(Type type) {
		this.type = type;
	}
}
