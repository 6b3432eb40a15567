/*
 * Serializable record of a source asset and how many copies of it to pre-instantiate.
 */
using System;
using UnityEngine;

[Serializable]
public class CPoolData
{
    public UnityEngine.Object _src = null;
    public int _size = 0;
}
