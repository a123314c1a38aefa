/*
 * Keeps a crown object on the current entity's snap point, matching that entity's scale, until it
 * is reset to its starting place.
 */
using UnityEngine;

namespace LormeRel.Gameplay
{
    public class Crown : MonoBehaviour
    {
        Vector3 initPosition;
        GameplayEntity currentTarget;

        // Start is called before the first frame update
        void Start()
        {
            // Captured once here, so ResetCrown returns to the spawn position.
            initPosition = transform.position;
        }

        public void ResetCrown()
        {
            currentTarget = null;
            transform.position = initPosition;
            transform.localScale = Vector3.one;
        }

        public void CrownEntity(GameplayEntity gameplayEntity)
        {
            currentTarget = gameplayEntity;
            // The scale is copied once when crowned and does not follow later changes to the
            // entity's scale.
            transform.localScale = gameplayEntity.transform.localScale;
        }

        void FixedUpdate()
        {
            if (currentTarget == null)
                return;

            // Runs every physics step, so the crown moves in step with the entity.
            transform.position = currentTarget.crownSnapPoint.position;
        }
    }
}
