/*
 * Moves a thrown axe each frame. While target is set, it flies to the target; on arrival it shakes
 * the camera, takes 2.5 from the axe durability, rescales the durability image, removes and scores
 * the enemy, and clears target. With no target, it flies back to Axe, and within 2 units it
 * re-enables that object and hides itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class AxeManager : MonoBehaviour
{
    public Transform target;
    public Transform Axe;
    public PlayerController _control;
    public CameraController _cam;
    public float speed;

    void Update()
    {
        // Spins the first child by twice speed degrees per frame, not scaled by frame time.
        transform.GetChild(0).Rotate(new Vector3(speed * 2, 0, 0));

        if(target != null)
        {
            /* THROW AXE TOWARDS ENEMY */

            transform.LookAt(target);

            // MoveTowards lands exactly on the target position, so this equality check ends the
            // flight.
            if (transform.position != target.position)
            {
                transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
            }
            else
            {
                _cam.ShakeCamera(0.2f, 0.5f);

                _control.curAxe -= 2.5f;
                _control.axeDamageParts.Play();

                if (_control.curAxe <= 0)
                {
                    _control.curAxe = 0;
                }

                // Durability as a fraction, e.g. 5 of 10 gives 0.5, scaling the image equally on
                // both axes.
                float itsFillAmount = _control.curAxe / _control.maxAxe;
                _control.curAxeImage.localScale = new Vector2(itsFillAmount, itsFillAmount);

                _control.spawnedEnemies.Remove(target);
                GameManager.Instance.ScoreUp(20);
                target = null;

                // An axe at zero durability disappears here instead of flying back.
                if (_control.curAxe <= 0)
                {
                    gameObject.SetActive(false);
                }
            }
        }
        else
        {
            /* RETURN AXE TO PLAYER */

            transform.LookAt(Axe);

            // A squared distance above 4 means more than 2 units away.
            if ((transform.position - Axe.position).sqrMagnitude > 4)
            {
                transform.position = Vector3.MoveTowards(transform.position, Axe.position, speed * Time.deltaTime);
            }
            else
            {
                Axe.gameObject.SetActive(true);
                gameObject.SetActive(false);
            }
        }
    }
}
