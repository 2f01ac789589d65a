using UnityEngine;

namespace PririLio.Core {
	[AddComponentMenu("PRIRILIO System/Object Pool/ObjectPool")]
	public class ObjectPool : MonoBehaviour {
		public GameObject[] objectsToPool;
		private GameObject[] instObjectPool; 
		private int numberOfObjectsToPool, poolSize;
		private int[] objectPoolStartIndex; 
		private int[] objectPoolEndIndex;
		private bool[] objectPoolInUse;
		//Buffer to scan objects for destroy
		private string[] poolNames;

		private Transform t;

		[RangeAttribute(0f, 30000f)]
		[HeaderAttribute("(Must attach to Blank Object named Object Pool)")]
		public int poolAmountEachObj = 500; //not recommended but up the number if necessary
		public bool pauseUntilObjectsGenerated = true;
		public bool autoInstantiateIfFull = true;
		private float originalTimescale;
		private GameObject currentGeneratedObject;
		private int currentGeneratedObjectIndex;

		void Start() {
			//Pause until all objects are generated (Optional)
			if (this.pauseUntilObjectsGenerated) {
				this.originalTimescale = Time.timeScale;
				// Time scale is zeroed during generation and restored after, so game time does not
				// advance while objects are created.
				Time.timeScale = 0;
			}
			//Set temp transform
			t = gameObject.transform;

			this.numberOfObjectsToPool = this.objectsToPool.Length;
			// Each prefab owns a contiguous block of poolAmountEachObj slots; with 2 prefabs and
			// 500 each, prefab 1 uses indices 500 to 999.
			this.poolSize = this.numberOfObjectsToPool * this.poolAmountEachObj;
			this.instObjectPool = new GameObject[this.poolAmountEachObj * this.numberOfObjectsToPool];
			this.objectPoolStartIndex = new int[this.numberOfObjectsToPool];
			this.objectPoolEndIndex = new int[this.numberOfObjectsToPool];
			this.objectPoolInUse = new bool[this.poolAmountEachObj * this.numberOfObjectsToPool];
			this.poolNames = new string[this.numberOfObjectsToPool];

			//pooled objects buffer distribution
			for (int i = 0; i < this.numberOfObjectsToPool; i++) {
				this.objectPoolStartIndex[i] = i * this.poolAmountEachObj;
				this.objectPoolEndIndex[i] = this.objectPoolStartIndex[i] + this.poolAmountEachObj - 1;
				//Poolnames naming
				this.poolNames[i] = this.objectsToPool[i].name;
			}

			//Double for loop for each pool , even if the pool is 1 objects to create.
			for (int objToPoolIndex = 0; objToPoolIndex < this.numberOfObjectsToPool; objToPoolIndex++) {
				for (int i = 0; i < this.poolAmountEachObj; i++) {
						currentGeneratedObject = Instantiate(this.objectsToPool[objToPoolIndex], Vector3.zero, Quaternion.identity) as GameObject;
						// Pooled objects sit inactive under the pool object; retrieving detaches
						// them and returning reparents them.
						currentGeneratedObject.transform.parent = this.t;
						currentGeneratedObject.SetActive(false);
						this.instObjectPool[this.currentGeneratedObjectIndex] = currentGeneratedObject;
						this.currentGeneratedObjectIndex += 1;
				}
			}

			if (this.pauseUntilObjectsGenerated) {
				Time.timeScale = this.originalTimescale;
			}
		}

		/// <summary>
		/// Retrieve object from pool buffer.
		/// </summary>
		/// <returns>The object.</returns>
		/// <param name="o">The GameObject.</param>
		public GameObject retrieveObject(GameObject o) {
			GameObject go = null;
			int poolIndex = 0;
			string objName;
			bool isPooled = false;

			objName = o.name;
			//This first one identified pool
			for (int i = 0; i < this.numberOfObjectsToPool; i++) {
				// Matching by name accepts either the prefab or a clone of it, as Instantiate adds
				// "(Clone)"; a later match overrides an earlier one if names repeat.
				if (objName == this.poolNames[i] || objName == (this.poolNames[i] + "(Clone)")) {
					poolIndex = i;
					isPooled = true;
				}
			}
			if (!isPooled) {
				return null;
			}
			//instead of 0 and this.poolSize is uses 0 to this.poolSize for each pool        
			for (int i = this.objectPoolStartIndex[poolIndex]; i <= this.objectPoolEndIndex[poolIndex]; i++) {
				if (!this.objectPoolInUse[i]) {                
					go = this.instObjectPool[i];
					go.transform.parent = null;
					go.SetActive(true);
					this.objectPoolInUse[i] = true;
					return go;
				}
			}
			// Overflow objects are not tracked in the pool; returning one finds no slot and destroys
			// it.
			if (this.autoInstantiateIfFull) {
				go = Instantiate(o, Vector3.zero, Quaternion.identity) as GameObject;
			} else {
				go = null;
			}

			return go;
		}

		/// <summary>
		/// Return object to original pool . Destroy unrecognized objects
		/// </summary>
		/// <param name="o">The GameObject.</param>
		public void returnObject(GameObject o) {
			int poolIndex = 0;
			string objName;
			bool isPooled = false;
			
			objName = o.name;
			//This first one identified pool
			for (int i = 0; i < this.numberOfObjectsToPool; i++) {
				if (objName == this.poolNames[i] || objName == (this.poolNames[i] + "(Clone)")) {
					poolIndex = i;
					isPooled = true;
				}
			}
			//if object not pooled. then it must have been an instantiated one so destroy it
			if (!isPooled) {
				Destroy(o);
				return;
			}
			
			for (int i = this.objectPoolStartIndex[poolIndex]; i <= this.objectPoolEndIndex[poolIndex]; i++) {
					// Only the exact pooled instance is returned to its slot; a same-named object
					// from outside the block, as an overflow one, is destroyed below.
					if (o == this.instObjectPool[i]) {
						o.SetActive(false);
						o.transform.parent = this.t;
						this.objectPoolInUse[i] = false;
						return;
					}
			}
			Destroy(o);
		}
	}
}
