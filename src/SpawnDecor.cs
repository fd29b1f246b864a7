/*
 * Scatters random decor over a square map once at start. Each prefab gets a random count, and some
 * indexes get extra copies.
 */
using UnityEngine;

public class SpawnDecor : MonoBehaviour {

    public float mapSize;
    public Transform[] decor;
    public int nbrMinDecor;
    public int nbrMaxDecor;

    void Start() {
        spawnable();
    }

    void spawnable() {
        float mapSize = this.mapSize / 2;
        for (int i = 0; i < decor.Length; i++)
        {
            // The integer Random.Range excludes its upper bound, so the count runs from
            // nbrMinDecor to nbrMaxDecor - 1.
            int nbrDecor = Random.Range(nbrMinDecor, nbrMaxDecor);
 
            if ( i == 2){
                nbrDecor *= 4;
            }
            if (i == 3 || i == 7)
            {
                nbrDecor *= 2;
            }
            // Picks points within one unit of the map edges. If a point overlaps a collider within
            // radius 1, it tries again up to 10 times, then places the decor at the last point
            // anyway.
            for (int j = 0; j < nbrDecor; j++) {
                int cpt = 0;
                Vector2 position = new Vector2(Random.Range(-mapSize + 1, mapSize - 1), Random.Range(-mapSize + 1, mapSize - 1));
                while (Physics2D.OverlapCircle(position, 1) != null && cpt < 10) {
                    position = new Vector2(Random.Range(-mapSize + 1, mapSize - 1), Random.Range(-mapSize + 1, mapSize - 1));
                    cpt++;
                }
                Transform tm = Instantiate(decor[i], position, decor[i].rotation) as Transform;
                tm.parent = transform;
            }
        }
    }
}
