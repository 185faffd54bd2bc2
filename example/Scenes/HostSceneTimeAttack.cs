using UnityEngine;

// What the game scene holds for Time Attack (hangman).
public static class HostSceneTimeAttack
{
    public static void Build()
    {
    }
}
