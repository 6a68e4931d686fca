/*
 * Empty class with nothing but a public parameterless constructor.
 */
using UnityEngine;

public class SE9Constant
{
    public SE9Constant() {
    }
}
