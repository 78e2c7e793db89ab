/*
 * Serializable pair of 2D points marking the two ends of a segment.
 */
using UnityEngine;

[System.Serializable]
public struct Segment{
	public Vector2 startpoint;
	public Vector2 endpoint;
}
