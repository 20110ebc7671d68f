/*
 * Serializable holders pairing a decoration prefab with a weighting, and a tile direction with
 * arrow placement.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

using MivoNor.Utils;

[Serializable]
public class WeightedDecoration {
  public float weighting;
  public GameObject decorationPrefab;
}
[Serializable]
public class ArrowDirectionList {
  public Vector3 tileDirection;
  public Vector3 arrowPosition;
  public float arrowRotation;
}
