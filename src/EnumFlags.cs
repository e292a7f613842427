/*
 * Empty PropertyAttribute; it carries no data and only marks a field.
 */
using UnityEngine;

public class EnumFlags : PropertyAttribute
{
}
