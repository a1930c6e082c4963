/*
 * Flat profile record whose public fields are named like snake_case JSON keys, so Newtonsoft or
 * Unity's JsonUtility can bind them without attributes; user_id and avatar_id are long here,
 * whereas the ProfileAPI types hold string ids.
 */
using System;
using System.Collections.Generic;

namespace Elrenex._App.Shared.Datas
{
    [Serializable]
    public class PlayerProfileData
    {
        public long user_id;
        public string name;
        public string bio;
        public string vr_world_id;
        public long avatar_id;
        public string nick_name;
        public string thumbnail;
        public List<string> block_users;
        public List<string> avatar_favorites;
        public List<string> favorites;
        public List<string> interests;
        public bool online;
        public string display_mode;
        public string region;
        public string nation;
        public int likes;
        public int friends;
        public int groups;
        public string created_at;
        public bool is_friend;
        public bool is_block;
    }
}
