// Stand-in for the Unity engine (UnityEngine and its modules): see README, "Stand-ins".
