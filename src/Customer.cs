/*
 * Walks a customer toward the goal GameMaster assigns, bobbing it on a sine wave above
 * groundOffset, and times how long it has waited. The limit is read from GameMaster at start; once
 * the timer passes it, mad latches true so GameMaster is told only once.
 */
using UnityEngine;

public class Customer : MonoBehaviour
{
    public float groundOffset;

    public float sway;
    public float swaySpeed;
    public float time;
    public float walkSpeed;
    public Vector3 goal;
    internal bool jobUndefined = true;
    public float waitTimer = 0;
    public float waitTimerMax;
    public int status = 0;
    public bool mad = false;


    // Start is called before the first frame update
    void Start()
    {
        Renderer r = gameObject.GetComponentInChildren<Renderer>();
        r.material.color = new Color(Random.Range(0f,1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
        waitTimerMax = GameObject.FindObjectOfType<GameMaster>().currentWaitMax;

    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        // Counts from spawn, so time spent walking to the line also uses up the wait.
        waitTimer += Time.deltaTime;

        // Walk to goal
        transform.position = Vector3.MoveTowards(new Vector3(transform.position.x, 0, transform.position.z), goal, walkSpeed * Time.deltaTime);

        // Get some sway
        transform.position = new Vector3(transform.position.x, (Mathf.Sin(time * swaySpeed) * sway) + groundOffset, transform.position.z);


        if (waitTimer > waitTimerMax && !mad)
        {
            mad = true;
            GameObject.FindObjectOfType<GameMaster>().IAmMad(this);
        }
    }
}
