/*
 * Drives shared shader globals every frame: scroll offsets from a counter growing 0.5 per second,
 * and a disco offset cycling every 8 seconds.
 */
using UnityEngine;

public class TextureScroll : MonoBehaviour
{

    float xOffScroll;
    float yOffScroll;
    float xOffDisco;
    float yOffDisco;
    float discoOffset;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        yOffScroll += Time.deltaTime * .5f;

        discoOffset = Time.time / 8.0f % 1.0f;
        Shader.SetGlobalFloat("yOffScroll", yOffScroll * 7.0f);

        // The pulse oscillates between about 0.29 and 0.77.
        Shader.SetGlobalFloat("_Pulsar", ((Mathf.Sin(Time.time / 3f) / 2.5f + .55f)*.6f + .2f));

        Shader.SetGlobalFloat("waterScroll", yOffScroll * 2.0f);

        Shader.SetGlobalFloat("DiscoOffset", discoOffset);

    }
}
