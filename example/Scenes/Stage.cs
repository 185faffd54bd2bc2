using UnityEngine;

// The stage and its puppets: inventory, puppet plane, sorting, dressing locker, backdrops; shared by the game scene and the puppet test scene.
public static class Stage
{
    public static void Build()
    {
    }
}
