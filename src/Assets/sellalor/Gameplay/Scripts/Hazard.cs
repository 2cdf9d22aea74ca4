/*
 * Start records once which of three behaviour components sit on the same object, and exposes them
 * as read-only flags.
 */
using UnityEngine;

public class Hazard : MonoBehaviour {

    public bool isChaser { get; private set; }
    public bool isWallClimber { get; private set; }
    public bool isEnergyBall { get; private set; }

    void Start()
    {
        isChaser = GetComponent<Chaser>() != null;
        isWallClimber = GetComponent<BeamCannon>() != null;
        isEnergyBall = GetComponent<EnergyBalls>() != null;
    }
}
