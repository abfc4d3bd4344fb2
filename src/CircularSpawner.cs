/*
 * Spawns copies of circlePrefab at a fixed interval inside a cube offset from this object.
 * Spawning pauses while Data.SquareCounter reports 200 or more, and Start resets that counter.
 */
using System;
using UnityEngine;

public class CircularSpawner : MonoBehaviour
{

    private float spawnCooldown;
    private float timer;
    public float frequency;
    public float speed;
    private int maxParticles;

    public GameObject circlePrefab;

    public float areaSize;


    // Start is called before the first frame update
    void Start()
    {
        maxParticles = 200;
        if(areaSize <= 0){
            Debug.Log("Area Size @ CircularSpawner.cs is 0 or less");
        }
        // This is float division, so a frequency of 2 gives a 0.5 s interval.
        spawnCooldown = 1/frequency;
        timer = 0;
        Data.SquareCounter.Reset();
    }

    void FixedUpdate(){
        timer += Time.deltaTime;
        if(timer > spawnCooldown){
            if (Data.SquareCounter.GetNumber() < maxParticles){
                Spawn();
            }
            // The timer is set back to zero rather than reduced by the interval, so any overshoot
            // is dropped.
            timer = 0;
        }
    }

    void Spawn()
    {
        // Each axis is uniform in [-areaSize/2, areaSize/2]. With the offset below and areaSize 4,
        // x falls in [-6,-2], y in [2,6] and z in [-2,2].
        Vector3 displacement = new Vector3(-areaSize/2f + UnityEngine.Random.value*areaSize + 0f, 
                                           -areaSize/2f + UnityEngine.Random.value*areaSize, 
                                           -areaSize/2f + UnityEngine.Random.value*areaSize);
        Instantiate(circlePrefab, 
                    this.transform.position + new Vector3(-areaSize + displacement.x, areaSize + displacement.y, 0f + displacement.z), 
                    Quaternion.identity);
    }
}
