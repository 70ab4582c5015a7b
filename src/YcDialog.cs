/*
 * YcGroup with nothing added; it raises only the inherited events.
 */
using UnityEngine;

public class YcDialog : YcGroup
{
}
