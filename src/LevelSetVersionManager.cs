/*
 * Reports the level set version as the fixed value 1.
 */
using UnityEngine;

public class LevelSetVersionManager
{
    public static int GetLevelSetVersion()
    {
        return 1;
    }
}
