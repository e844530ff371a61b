using UnityEngine;

public class PackagePoint : MonoBehaviour
{
    public GameMaster gameMaster;

    /// <summary>
    /// Must match the line index (0 or 1) that GameMaster uses for this counter.
    /// </summary>
    public int id;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Fires for any collider. Only objects with a Carryble are passed on, and GameMaster also
    /// checks the ID.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("Item placed in dropoff");
        Carryble c = other.gameObject.GetComponent<Carryble>();
        if(c != null)
        {
            gameMaster.packagePlaced(id, c);
        }
    }
}
