/*
 * Spawns packages at one line's drop-off point and watches the last one it spawned; once that
 * package is moved farther than disance from the spawner, it tells GameMaster the drop-off was
 * taken. For pickup jobs it places a half-transparent copy of the wanted package that cannot be
 * grabbed or delivered.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public GameMaster gm;

    public GameObject prefab;
    public Transform spawnPoint;
    public Material[] materials;
    public Color[] colors;
    public float disance;

    public GameObject spawnedPackage;
    public GameObject ghost;

    public int id;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(spawnedPackage != null)
        {
            // Reports once: the reference is cleared before GameMaster is told.
            if (Vector3.Distance(transform.position, spawnedPackage.transform.position) > disance)
            {
                spawnedPackage = null;
                gm.PackagePickedUp(id);
            }
        }
    }

    public Carryble SpawnPackage()
    {
        GameObject go = Instantiate(prefab, spawnPoint.position, spawnPoint.rotation);
        Renderer r = go.GetComponentInChildren<Renderer>();
        r.material = materials[Random.Range(0, materials.Length)];
        r.material.color = colors[Random.Range(0, colors.Length)];
        Color c = r.material.color;
        // Alpha is forced to 1 so a package looks opaque whatever alpha the chosen color carries.
        c.a = 1;
        r.material.color = c;

        spawnedPackage = go;
        return go.GetComponent<Carryble>();
    }

    internal void SpawnGhostPackage(Carryble c)
    {
        GameObject go = Instantiate(c.gameObject, spawnPoint.position, spawnPoint.rotation);
        Renderer r = go.GetComponentInChildren<Renderer>();
        Color ci = r.material.color;
        ci.a = .5f;
        r.material.color = ci;
        Carryble ca = go.GetComponent<Carryble>();
        // Gives the copy the same ID and label as the wanted package before its Carryble is
        // removed.
        ca.SetID(c.ID);
        Destroy(ca); 
        Destroy(go.GetComponent<Rigidbody>());
        // Without its collider and Carryble the copy cannot be hit by the grab ray or counted by
        // PackagePoint; ghost is kept so GameMaster can destroy it on delivery.
        Destroy(go.GetComponent<BoxCollider>());
        ghost = go;
    }
}
