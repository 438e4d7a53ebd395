using UnityEngine;

public class RobotController : MonoBehaviour
{
    public Rigidbody rb;
    public float moveForce = 100000;
    public float rotateForce = 100;
    public GameObject camera;
    void Start()
    {
        rb = gameObject.GetComponent<Rigidbody>();
    }

    void Update()
    {
        float hMove = -Input.GetAxis("LeftStickX");
        float vMove = -Input.GetAxis("LeftStickY");
        float rotation = Input.GetAxis("RightStickX");
        // Force and torque are scaled by frame time so the push and turn per second do not depend on
        // frame rate; the negated inputs and negated moveForce cancel on the X axis.
        rb.AddForce(new Vector3(hMove * -moveForce * Time.deltaTime, 0, vMove * moveForce * Time.deltaTime));
        rb.AddTorque(transform.up * rotateForce * rotation * Time.deltaTime);

        // The camera follows at a fixed offset of 8.39 above and 10 behind in world Z while
        // keeping its own rotation, so it does not turn with the robot.
        camera.transform.SetPositionAndRotation(new Vector3(gameObject.transform.position.x,
                                                 gameObject.transform.position.y + 8.39f,
                                                 gameObject.transform.position.z - 10), camera.transform.rotation);
    }
}
