/*
 * Plays a footstep sound when an animation event calls FootStepBegin. On an object with a
 * PlayerAvatar, Start moves itself onto the avatar's model instance with the same sounds
 * reference, then destroys this copy.
 */
using QuateVia.avatar;
using QuateVia.ingame.digging;
using UnityEngine;

public class AvatarFootstepSounds : MonoBehaviour
{
    [SerializeField]
    private DiggingGameSounds sounds;

    private void Start()
    {
	    PlayerAvatar playerAvatar = GetComponent<PlayerAvatar>();
        if (playerAvatar != null)
        {
	        AvatarFootstepSounds instance = playerAvatar.ModelInstance.AddComponent<AvatarFootstepSounds>();
	        instance.sounds = sounds;
            Destroy(this);
        }
    }

    public virtual void FootStepBegin(int stepId)
    {
	    sounds.PlayFootstepSound(stepId);
    }

    public virtual void FootStep(int stepId)
    {
	    
    }

    public virtual void FootStepEnd(int stepId)
    {
	    
    }
}
