/*
 * An empty dialog type that adds no behaviour to DialogBase.
 */
using UnityEngine;

public class ActivityIndicatorDialog : DialogBase
{
}
