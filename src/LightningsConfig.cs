/*
 * Serializable settings: an Enabled flag and an array of Probability entries.
 */
using System;

[Serializable]
public class LightningsConfig
{
    public bool Enabled;
    public Probability[] Probabilities;
}
