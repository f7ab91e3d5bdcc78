using UnityEngine;

/// <summary>
/// Test harness that fires Animator triggers from the direction keys.
/// </summary>
public class Test3DMotion : MonoBehaviour
{
    public Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The trigger names must match parameters defined in the assigned Animator controller.
        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.UP))
        {
            animator.SetTrigger("walk");
        }

        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.LEFT))
        {
            animator.SetTrigger("pee1");
        }

        if (InputWrapper.Instance.GetKeyDown(InputWrapper.KEY_TYPE.RIGHT))
        {
            animator.SetTrigger("pee2");
        }

    }
}
