/*
 * Arrow variant whose Update also ends a falling TNT stone once it drops below world y = 0,
 * exploding it without a collision. Clearing isFlying first keeps later contacts from handling it
 * again.
 */
using UnityEngine;

public class TrollStoneWeaponController : ArrowWeaponController {

    


    protected override void Update()
    {
        if (isFlying && arrowPhysic.AppliedVerticalForce < 0f)
        {
            arrowSpriteRenderer.sortingLayerName = "Projectiles";
            if (transform.position.y < 0 && isTntArrow)
            {
                isFlying = false;
                TntEndOfArrow();
            }
                
        }
    }
}
