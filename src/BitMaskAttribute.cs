/*
 * An inspector property attribute that holds the Type passed to its constructor.
 */
using UnityEngine;
using System;

public class BitMaskAttribute : PropertyAttribute 
{
    public Type propType;


    public BitMaskAttribute(Type aType)=>propType = aType;
}
