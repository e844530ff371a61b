/*
 * Reads mouse and keyboard input for a first-person player: the mouse turns the body left and
 * right and tilts the camera up and down, and the axes move the body through its Rigidbody. Fire1
 * grabs a Carryble hit by a ray from the camera, and Fire2 lets it go. While held, the package is
 * pulled toward CarryPoint and turned upright to face the player's way, and jumping is checked in
 * FixedUpdate with a short ray downward.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{
    public Camera Camera;
    public Rigidbody RidgetBody;
    public float RotationSpeedMultiplier = 1.0f;
    public float MovementSpeed = 1.0f;
    public float JumpPower = 100.0f;
    public Transform CarryPoint;
    public float Reach = 100.0f;
    public Carryble Carrying;
    public float legReach = 0.3f;
    public MusicPlayer musicPlayer;

    // Start is called before the first frame update
    void Start()
    {
        RidgetBody = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey("m")){

            SceneManager.LoadScene(0);
        }
        // Camara controling
        transform.Rotate(Vector3.up, Input.GetAxis("Mouse X") * RotationSpeedMultiplier);
        // Pitch goes on the camera only, so moving stays level whatever the look angle.
        Camera.transform.Rotate(Vector3.right, -Input.GetAxis("Mouse Y") * RotationSpeedMultiplier);

        // Move player
        RidgetBody.MovePosition(transform.position + transform.forward * Input.GetAxis("Vertical") * MovementSpeed * Time.deltaTime + transform.right * (Input.GetAxis("Horizontal") * MovementSpeed * Time.deltaTime));

        //Grab and throw away
        Debug.DrawRay(Camera.transform.position, Camera.transform.forward * Reach);

        if (Input.GetButtonDown("Fire1"))
        {
            RaycastHit hit;
            if (Physics.Raycast(Camera.transform.position, Camera.transform.forward, out hit, Reach))
            {
                Carryble c = hit.transform.GetComponent<Carryble>();
                if (c != null)
                {
                    // Grabbing something new first releases the current package, making it opaque
                    // and putting it back on the default layer.
                    if (Carrying != null)
                    {
                        setTransparent(Carrying.gameObject, 1f);
                        Carrying.gameObject.layer = 0; // Default
                    }
                    Carrying = c;
                    musicPlayer.playGrab();
                    setTransparent(Carrying.gameObject, 0.5f);
                    Carrying.gameObject.layer = 9; // *carrying*
                }
            }
            else
            {
                Debug.Log("You selected nothing");
            }
        }
        if (Input.GetButtonDown("Fire2"))
        {
            if (Carrying != null)
            {
                setTransparent(Carrying.gameObject, 1f);
                Carrying.gameObject.layer = 0; // Default
            }
            Carrying = null;
        }
        // Update Hold point if I'm actually holding something
        if (Carrying != null)
        {
            // Zeroing velocity each frame keeps gravity from building up while the package is
            // held.
            Carrying.GetComponent<Rigidbody>().velocity = Vector3.zero;
            // Each frame keeps 80 percent of the package's position and takes 20 percent of the
            // carry point's, so a gap of 1 unit shrinks to 0.8, then 0.64.
            Carrying.transform.position = Vector3.Lerp(CarryPoint.transform.position, Carrying.transform.position, .8f);

            Quaternion targetRotation = Quaternion.FromToRotation(Carrying.transform.up, Vector3.up) * Carrying.transform.rotation;
            // First turns the package's up toward world up, then below turns its forward toward
            // the player's forward; at 60 frames a second each step covers about one sixth of the
            // remaining turn.
            Carrying.transform.rotation = Quaternion.Slerp(Carrying.transform.rotation, targetRotation, Time.deltaTime * 10);
            targetRotation = Quaternion.FromToRotation(Carrying.transform.forward, transform.forward) * Carrying.transform.rotation;
            Carrying.transform.rotation = Quaternion.Slerp(Carrying.transform.rotation, targetRotation, Time.deltaTime * 10);
        }

    }

    private void setTransparent(GameObject gameObject, float v)
    {
        Renderer r = gameObject.GetComponentInChildren<Renderer>();
        Color c = r.material.color;
        c.a = v;
        r.material.color = c;
    }

    private void FixedUpdate()
    {
        //jump
        RaycastHit hit;
        // Jumping needs ground within legReach below the player's origin; holding the button while
        // grounded keeps setting the vertical speed.
        if (Input.GetButton("Jump") && Physics.Raycast(transform.position, -transform.up, out hit, legReach))
        {
            if (hit.transform != null)
            {
                RidgetBody.velocity = new Vector3(RidgetBody.velocity.x, JumpPower, RidgetBody.velocity.z);
            }
        }
    }
}
