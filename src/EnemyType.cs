/*
 * Declares an enum with three enemy kinds: one, two and three.
 */
using UnityEngine;
using UnityEngine.UI;

public enum EnemyType { one, two, three }
