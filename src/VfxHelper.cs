/*
 * Spawns particle effects from prefab fields at a world point while keeping each prefab's own
 * height. The copy's Y position is added to the target, so a prefab at y 1 shown at (2,0,3) lands
 * at (2,1,3). Spark effects are destroyed after five seconds; the splash and fireworks copies stay
 * in the scene.
 */
using UnityEngine;

public class VfxHelper : MonoBehaviour {

    [SerializeField] GameObject poofParticleGo = null;
    [SerializeField] GameObject poofParticleGo2 = null;
    [SerializeField] GameObject smokeParticleGo = null;
    [SerializeField] GameObject fireworkParticleGo = null;
    [SerializeField] GameObject splashParticleGo = null;

    public void PlayCollideSpark(Vector3 pos) {
        // Instantiate copies the prefab's transform, so position.y on the next line still holds
        // the prefab's height.
        GameObject particleGo = Instantiate(poofParticleGo);
        particleGo.transform.position = pos + new Vector3(0, particleGo.transform.position.y, 0);
        // Activating the copy lets a prefab stored inactive start playing.
        particleGo.SetActive(true);
        Destroy(particleGo, 5);
    }

    public void PlayCollideSpark2(Vector3 pos) {
        GameObject particleGo = Instantiate(poofParticleGo2);
        particleGo.transform.position = pos + new Vector3(0, particleGo.transform.position.y, 0);
        particleGo.SetActive(true);
        Destroy(particleGo, 5);
    }

    public void PlayWaterSplash(Vector3 pos) {
        GameObject particleGo = Instantiate(splashParticleGo);
        particleGo.transform.position = pos + new Vector3(0, particleGo.transform.position.y, 0);
        particleGo.transform.localScale *= 1f;
        particleGo.SetActive(true);
    }

    public void PlayFireworks(Vector3 pos) {
        GameObject particleGo = Instantiate(fireworkParticleGo);
        particleGo.transform.position = pos + new Vector3(0, particleGo.transform.position.y, 0);
        particleGo.transform.localScale *= 1f;
        particleGo.SetActive(true);
    }

}
