/*
 * Holds kill counts and an end-screen flag for other code to read and set, and its Start and
 * Update do nothing.
 */
using UnityEngine;

public class MissionSystemManager : MonoBehaviour
{
    public GameObject CanvasEndScreen;
    public int NumberOfKills = 0;
    public int RequiredKills;
    public bool EndScreenPopped = false;
    void Start()
    {
       
    }
  
    void Update()
    {
    }
}
