/*
 * Runs the two customer queues: it spawns customers on a timer, keeps each queue lined up, and
 * gives the front customer a job once it reaches its line point. A job either drops off a new
 * package or asks for one stored earlier. Spawner reports a drop-off package carried away through
 * PackagePickedUp, and PackagePoint reports deliveries through packagePlaced; both remove the
 * front customer and re-space the queue. Customer calls IAmMad when its wait runs out, which costs
 * a life and can end the game.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameMaster : MonoBehaviour
{
    public GameObject[] line;
    public GameObject[] packagePoint;
    public GameObject spawnPoint;

    public Spawner[] packageSpawnPoint;
    List<Carryble> packages;

    public float timeSinceLast = 0;
    public float timeBetween = 3f;
    public float spaceBetween;

    public int minPackageCount = 6;
    public int minPackageDelay = 3;

    public GameObject customerPrefab;

    /// <summary>
    /// One list per line; index 0 of each list is the customer being served.
    /// </summary>
    List<Customer>[] peopleLine = new List<Customer>[2];

    /// <summary>
    /// Package the front customer of each line is waiting for, or null if that line has no pickup
    /// job.
    /// </summary>
    public Carryble[] lineWant = new Carryble[2];

    public Text[] UIText;
    public RectTransform[] UIPanel;

    public Text UITextLives;
    public Text UITextPackages;
    public int packagesPlaced = 0;
    public int packagesPickedUp= 0;

    public float currentWaitMax = 35f;
    public int lives = 3;

    public MusicPlayer musicPlayer;

    public GameObject UIEndScreen;
    public Text UIEndScreenText;

    // Start is called before the first frame update
    void Start()
    {
        // The static counter survives scene reloads, so IDs restart from 1 each time a game scene
        // starts.
        Carryble.idgenerator = 0;

        packages = new List<Carryble>();
        peopleLine[0] = new List<Customer>();
        peopleLine[1] = new List<Customer>();

    }

    /// <summary>
    /// Expects a customer at the front of line id; it walks back to the spawn point and is
    /// destroyed 2 seconds later.
    /// </summary>
    internal void PackagePickedUp(int id)
    {
        Customer c = peopleLine[id][0];
        peopleLine[id].Remove(c);
        c.goal = spawnPoint.transform.position;
        Destroy(c.gameObject, 2);
        Debug.Log(id + "'s pacakge got picked up");

        UpdateQueuePosition();

        packagesPlaced++;
        updatePackage();
    }

    private void UpdateQueuePosition()
    {
        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < peopleLine[i].Count; j++)
            {
                // Customers stand spaceBetween apart along negative x from the line point; with
                // spaceBetween 1.5 the third customer (j = 2) stands 3 units back.
                peopleLine[i][j].goal = line[i].transform.position - new Vector3(spaceBetween * j, 0, 0);
            }
        }
    }

    /// <summary>
    /// Only the package this line wants counts; any other package entering the drop-off is ignored.
    /// </summary>
    internal void packagePlaced(int id, Carryble c)
    {
        if(lineWant[id] != null && lineWant[id].ID == c.ID)
        {
            lineWant[id] = null;
            Destroy(c.gameObject);

            Customer cu = peopleLine[id][0];
            peopleLine[id].Remove(cu);
            cu.goal = spawnPoint.transform.position;
            Destroy(cu.gameObject, 2);
            Debug.Log(id + "'s line's package " + c.ID + " got picked up");
            // The semi-transparent copy shown at the spawner is no longer needed once the real
            // package arrives.
            Destroy(packageSpawnPoint[id].ghost);

            UpdateQueuePosition();

            packagesPickedUp++;
            updatePackage();
            musicPlayer.playPoint();

        }
    }

    void updatePackage()
    {
        UITextPackages.text = "Packages handled: " + (packagesPlaced + packagesPickedUp);
    }

    // Update is called once per frame
    void Update()
    {
        if(lives <= 0)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        timeSinceLast += Time.deltaTime;
        if (timeSinceLast >= timeBetween)
        {
            int targetLine = (peopleLine[0].Count<peopleLine[1].Count)? 0:1;

            // When the chosen line already holds two, the timer is not reduced, so the next
            // customer spawns as soon as there is room.
            if (peopleLine[targetLine].Count < 2)
            {
                timeSinceLast -= timeBetween;
                GameObject go = Instantiate(customerPrefab, spawnPoint.transform.position, Quaternion.identity);
                Customer c = go.GetComponent<Customer>();
                peopleLine[targetLine].Add(c);
                UpdateQueuePosition();
            }
        }

        for (int i = 0; i < 2; i++)
        {
            if (peopleLine[i].Count > 0)
            {
                Vector3 position = peopleLine[i][0].transform.position;
                // Height is ignored so the customer's bobbing does not affect the 0.2-unit arrival
                // check.
                if (Vector3.Distance(new Vector3(position.x,0, position.z), line[i].transform.position) < .2f && peopleLine[i][0].jobUndefined)
                {
                    // Integer Random.Range excludes 100, so 34 of the 100 values give a pickup
                    // job, and only once more than minPackageCount packages are stored.
                    if (packages.Count > minPackageCount && Random.Range(0,100) <= 33)
                    {
                        // The newest minPackageDelay packages are never chosen: with 8 stored and
                        // a delay of 3, the index is 0 to 4, leaving indices 5, 6 and 7 out.
                        Carryble c = packages[Random.Range(0, packages.Count - minPackageDelay)];
                        packages.Remove(c);
                        packageSpawnPoint[i].SpawnGhostPackage(c);
                        lineWant[i] = c;
                        peopleLine[i][0].jobUndefined = false;
                        peopleLine[i][0].status = 2;
                    }
                    else
                    {
                        packages.Add(packageSpawnPoint[i].SpawnPackage());
                        peopleLine[i][0].jobUndefined = false;
                        peopleLine[i][0].status = 1;
                    }
                }
            }
        }

        //update UI

        for (int i = 0; i < 2; i++)
        {
            if (peopleLine[i].Count > 0 && !peopleLine[i][0].jobUndefined)
            {
                if (peopleLine[i][0].status == 1)
                {
                    UIText[i].text = "Current: Dropping off";
                }
                else
                {
                    UIText[i].text = "Current: Picking up";
                }
                // The bar shrinks from 200 to 0 as the wait runs out; a wait of 17.5 of 35 seconds
                // gives a width of 100.
                UIPanel[i].sizeDelta = new Vector2(Mathf.Max(0,200 - (peopleLine[i][0].waitTimer/ peopleLine[i][0].waitTimerMax) * 200), 50);
            }
            else
            {
                UIText[i].text = "Current: None";
                UIPanel[i].sizeDelta = new Vector2(200, 50);
            }
        }
    }

    /// <summary>
    /// Customers that have already left their line are not counted.
    /// </summary>
    public void IAmMad(Customer c)
    {
        if(c != null)
        {
            if(peopleLine[0].Contains(c) || peopleLine[1].Contains(c))
            {
                lives--;

                for (int i = 0; i < 2; i++)
                {
                    for (int j = 0; j < peopleLine[i].Count; j++)
                    {
                       // Every waiting customer gets a fresh timer, so one running out does not
                       // set off the others right after.
                       peopleLine[i][j].waitTimer = 0;
                    }
                }
                UITextLives.text = "Lives: " + lives;
                // Sets the angry customer's timer to the limit after the reset so its bar shows
                // empty.
                c.waitTimer = currentWaitMax;
                if (lives <= 0)
                {
                    UIEndScreenText.text = "Fianl Score: " + (packagesPickedUp + packagesPlaced);
                    UIEndScreen.SetActive(true);
                }
            }
        }
    }



    public void gotoMain()
    {
        SceneManager.LoadScene(0);
    }
}
