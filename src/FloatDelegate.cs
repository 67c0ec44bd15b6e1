/*
 * Declares a callback type that takes one float value and returns nothing.
 */
using UnityEngine;

public delegate void FloatDelegate(float Value);
