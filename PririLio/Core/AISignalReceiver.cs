/*
 * Stores one pending text message behind a flag, plus a destination and a target, for other AI to
 * write. A brain such as Brain_StandardCombatAI reads the message and destination, then calls
 * clearMessage.
 */
using UnityEngine;

namespace PririLio.Core {
	[AddComponentMenu("PRIRILIO System/AI Core Modules/AI Signal Receiver")]
    public class AISignalReceiver : MonoBehaviour {
        private Vector3 destinationPos;
        private GameObject currentTarget;

        [Header("Receives msgs from other AI (backup calls etc...)")]
        public bool messageReceived = false;
        private string message = "";

        void Start () {
        }
	
        public string readMessage() {
            return message;
        }

        public Vector3 readDestination() {
            return destinationPos;
        }

        /// <summary>
        /// A second call before clearMessage overwrites the first message, so only the latest one
        /// is kept.
        /// </summary>
        public void addMessage(string message) {
            this.message = message;
            messageReceived = true;
        }

        public void setDestination(Vector3 destination) {
            destinationPos = destination;
        }

        public void setTarget(GameObject target) {
            currentTarget = target;
        }

        public void clearMessage(){
            this.message = "";
            messageReceived = false;
        }
    }
}
