using UnityEngine;

// Shows an enum field as a set of flags in the inspector ([EnumFlag]).
public class EnumFlagAttribute : PropertyAttribute
{
}
