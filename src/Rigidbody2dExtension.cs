using UnityEngine;
/// <summary>
/// Holds the motion values captured by Pause so that Resume can put them back on the same body.
/// </summary>
public class Velocity2DTmp : MonoBehaviour
{
    private float _angularVelocity;
    private Vector2 _velocity;
    private float _gravityScale;

    public void Set(Rigidbody2D rigidbody2D)
    {
        _angularVelocity = rigidbody2D.angularVelocity;
        _velocity = rigidbody2D.velocity;
        _gravityScale = rigidbody2D.gravityScale;
    }

    public void Restore(Rigidbody2D rigidbody2D)
    {
        rigidbody2D.angularVelocity = _angularVelocity;
        rigidbody2D.velocity = _velocity;
        rigidbody2D.gravityScale = _gravityScale;
    }
}

public static class Rigidbody2DExtension
{
    public static void Pause(this Rigidbody2D rigidbody2D, GameObject gameObject)
    {
        // The snapshot is taken before zeroing. A body already paused keeps its first snapshot, so
        // one Resume restores the motion however often Pause was called.
        if (gameObject.GetComponent<Velocity2DTmp>() == null)
        {
            gameObject.AddComponent<Velocity2DTmp>().Set(rigidbody2D);
        }
        rigidbody2D.velocity = Vector2.zero;
        rigidbody2D.angularVelocity = 0f;
        rigidbody2D.gravityScale = 0f;
    }

    public static void Resume(this Rigidbody2D rigidbody2D, GameObject gameObject)
    {
        var vel = gameObject.GetComponent<Velocity2DTmp>();
        // Resume without an earlier Pause does nothing.
        if (vel == null)
        {
            return;
        }

        vel.Restore(rigidbody2D);
        // Removed at once, so a Pause later in the same frame takes a new snapshot.
        Object.DestroyImmediate(vel);
    }
}
