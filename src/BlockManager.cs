/*
 * Holds per-block state in public fields and handles collisions only for blocks whose itemType is
 * 2. A negative status on either block stops the handling. Hitting a type 3 block starts the
 * player's game-over coroutine. Hitting a type 1 block plays the score sound and adds one point.
 */
using UnityEngine;

public class BlockManager : MonoBehaviour{
    public GameObject statusShield;
    public int itemStatus = 0;
    public int itemType = 0;
    public int itemSubType = 0;
    public int itemActionDiretion = 1;
    public float itemActionSpeed = 1f;
    public int itemTag = 0;
    public float itemActionTimer;
    public int itemMapId = 0;

    void Start(){

    }

	// Update is called once per frame
    void Update(){
		
    }

    void OnCollisionEnter(Collision mHit){
        BlockManager mHitManager = GetComponent<BlockManager>();
        BlockManager mCollidedManager = mHit.gameObject.GetComponent<BlockManager>();
        if (!mHitManager || !mCollidedManager) return;
        
        int mHitType = mHitManager.itemType;
        if (mHitType != 2) return;//blockType星星球才有下列事件

        if (mHitManager.itemStatus < 0) return;

        if (mCollidedManager.itemStatus < 0 || mHitManager.itemStatus < 0){
            // Turns off collision between the two colliders, so a block with negative status stops
            // reaching this handler against this object.
            Physics.IgnoreCollision(mHit.gameObject.GetComponent<Collider>(), GetComponent<Collider>());
            return;
        }

        int mCollidedType = mCollidedManager.itemType;
        if (mCollidedType == 3){//撞到星星球，game over
            StartCoroutine(PlayerController.instance.GameOver());
        }else if (mCollidedType == 1){
            // A point is scored only while gameIsRunning is above zero or the world is positive.
            if(MainController.instance.gameIsRunning > 0 || PlayerController.world > 0){
                SoundManager.instance.PlaySound(SoundManager.instance.scoreAudio, false, true, 1f);
                ScoreManager.instance.AddScore(1);
            }
        }
    }

}
