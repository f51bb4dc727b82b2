/*
 * A UnityEvent that passes a Transform, marked Serializable so listeners can be wired in the
 * Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public sealed class CrashEvent : UnityEvent<Transform>
{
}
