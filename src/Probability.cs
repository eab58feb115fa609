/*
 * Serializable pair of a Values string and an integer FromSize.
 */
using System;

[Serializable]
public class Probability
{
    public string Values;
    public int FromSize;
}
