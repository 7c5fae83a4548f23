/*
 * Holds the two references CarFather uses for a spawned car model: its MoveCar and the MovePoints
 * transform.
 */
using UnityEngine;

public class CarArea : MonoBehaviour {

	public MoveCar moveCar;
	public Transform MovePoints;

}
