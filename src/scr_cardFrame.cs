using UnityEngine;

// A frame on the card machine that turns to follow the word card being held, and back when there is none.
public class scr_cardFrame : MonoBehaviour
{
    public float turnSpeed = 6f;

    public Transform HeldCard { get; set; }

    private Quaternion restRotation;

    private void Awake()
    {
        restRotation = transform.localRotation;
    }

    private void Update()
    {
        float t = turnSpeed * Time.deltaTime;

        if (HeldCard != null)
        {
            Vector3 toCard = HeldCard.position - transform.position;
            if (toCard != Vector3.zero)
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(toCard), t);
        }
        else
        {
            transform.localRotation = Quaternion.Slerp(transform.localRotation, restRotation, t);
        }
    }

    public void NewRound()
    {
        HeldCard = null;
        transform.localRotation = restRotation;
    }

    public void PickedCard()
    {
        HeldCard = null;
    }
}
