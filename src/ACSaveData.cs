/*
 * Holds save state as a dictionary of typed blocks keyed by long, where each block also records
 * its own key and a hash string. Callers read blocks through getData<T>, which builds, clears,
 * hashes and stores a missing block on first access, so later reads return that same object.
 * clearData drops a block and queues its key in ClearBuffers. The hash helpers read or overwrite
 * the hash of an existing block only. Area blocks keep points and quests in lists searched by id,
 * and IDList blocks keep ints with no repeats.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class ACSaveData {
    public const int DATA_VERSION = 2;

    // Key offsets of the blocks: the user block sits at key 0, each area at 10000 plus its id.
    public enum eKeyOffset {
        USER = 0,
        AREA = 10000,
    }

    /// <summary>
    /// Each stored block's key field matches its dictionary key, because setData writes it before
    /// adding.
    /// </summary>
    public Dictionary<long, DataBlockBase> Datas;
    /// <summary>
    /// Keys passed to clearData, in call order; a key is appended even when no block was stored
    /// under it, and can appear more than once.
    /// </summary>
    public List<long> ClearBuffers;

    public ACSaveData() {
        clear();
    }

    public DataBlockBase getData(long key) {
        DataBlockBase ret = null;
        Datas.TryGetValue(key, out ret);
        return ret;
    }

    /// <summary>
    /// When the key holds a block of another type, that block is cleared away and the call repeats,
    /// which then finds the key empty and builds a new T. The new block is hashed after clear(), so
    /// its stored hash matches its emptied contents.
    /// </summary>
    public T getData<T>(long key) where T : DataBlockBase {
        DataBlockBase ret = getData(key);
        if (ret == null) {
            ret = MemoryUtil.New<T>();
            ret.clear();
            setData(ret, key, ACSaveDataUtil.calcHash(ret));
            // Re-reads from the dictionary so the object returned is the one stored.
            ret = getData(key);
        }
        T ret_t = ret as T;
        if (ret_t == null) {
            clearData(key);
            return getData<T>(key);
        }
        return ret_t;
    }

    public bool isExistsData(long key) {
        return getData(key) != null;
    }

    /// <summary>
    /// Replaces any block already under the key, so the old block is no longer reachable from
    /// Datas.
    /// </summary>
    public void setData(DataBlockBase data, long key, string now_hash) {
        data.key = key;
        data.hash = now_hash;
        if (Datas.ContainsKey(key)) {
            Datas.Remove(key);
        }
        Datas.Add(key, data);
    }
    

    public void clearData(long key) {
        Datas.Remove(key);
        ClearBuffers.Add(key);
    }

    /// <summary>
    /// Returns an empty string for a missing key, so a missing block and an empty hash look the
    /// same.
    /// </summary>
    public string getPrevHash(long key) {
        var data = getData(key);
        if (data == null) {
            return string.Empty;
        }

        return data.hash;
    }

    /// <summary>
    /// Does nothing for a missing key and never creates a block.
    /// </summary>
    public void saveHash(long key, string hash) {
        var data = getData(key);
        if (data == null) {
            return;
        }
        data.hash = hash;
    }

    /// <summary>
    /// Builds new collections rather than emptying the old ones, so references obtained earlier
    /// keep their contents.
    /// </summary>
    public void clear() {
        Datas = new Dictionary<long, DataBlockBase>();
        ClearBuffers = new List<long>();
    }

    #region structs

    [Serializable]
    public abstract class DataBlockBase {
        public int version;
        public string hash;
        public long key;
        public abstract bool isEmpty();
        public abstract void clear();
    }

    [Serializable]
    public class User : DataBlockBase {
        public int last_play_area_id;
        public string area_bg_name;
        public User() {
        }
        /// <summary>
        /// A user block never counts as empty.
        /// </summary>
        public override bool isEmpty() {
            return false;
        }

        /// <summary>
        /// Only the area id is reset; area_bg_name keeps its value.
        /// </summary>
        public override void clear() {
            last_play_area_id = -1;
        }
    }

    [Serializable]
    public class Area : DataBlockBase {
        [Serializable]
        public class Point {
            public int id;
            public int state;
            public int last_quest_id;
            public Point() {
            }
        }

        [Serializable]
        public class Quest {
            public int id;
            public int state;
            public Quest() {
            }
        }

        public enum eAreaState {
            Hidden,
            New,
            Show,
            Clear,
            MAX,
            // UNKNOWN is never stored: setAreaState drops the record. UNLOCK_HIDDEN is the cleared state.
            UNKNOWN = -1,
            UNLOCK_HIDDEN = Clear,
        }
        public enum ePointState {
            Hidden,
            Show,
            Clear,
            // Older names some callers still use for the values above.
            CLEAR = Clear,
        }

        public enum eQuestState {
            Hidden,
            New,
            Show,
            Clear,
            // Older names: a fresh quest is Hidden until tried, then Show (read).
            UNKNWON = Hidden,
            READ = Show,
            Lock = Hidden,
            CLEAR = Clear,
        }

        public int area_state;
        public List<Point> points;
        public List<Quest> quests;

        public Area() {
        }

        public override void clear() {
            points = new List<Point>();
            quests = new List<Quest>();
            area_state = (int)eAreaState.Hidden;
        }

        /// <summary>
        /// An area still Hidden counts as empty even if points or quests were added.
        /// </summary>
        public override bool isEmpty() {
            return area_state == (int)eAreaState.Hidden;
        }

        /// <summary>
        /// Inverts the AREA key offset: key 10005 gives area 5.
        /// </summary>
        public int getAreaID() {
            return (int)(key - 10000);
        }

        public Point getPoint(int point_id) {
            foreach (var point in points) {
                if (point.id == point_id) {
                    return point;
                }
            }
            return null;
        }

        /// <summary>
        /// Resets rather than updates: an existing point with this id is dropped and a fresh Hidden
        /// one is appended at the end, so its old state and last_quest_id are lost.
        /// </summary>
        public Point addPoint(int point_id) {
            Point point = new Point();
            point.id = point_id;
            point.state = (int)ePointState.Hidden;

            Point find = null;
            foreach (var p in points) {
                if (p.id == point_id) {
                    find = p;
                    break;
                }
            }
            if (find != null) {
                // Removes only the first entry with this id.
                points.Remove(find);
            }

            points.Add(point);

            return point;
        }

        public Quest getQuest(int quest_id) {
            foreach (var quest in quests) {
                if (quest.id == quest_id) {
                    return quest;
                }
            }
            return null;
        }

        /// <summary>
        /// Same replace-and-append rule as addPoint, so an existing quest's state goes back to
        /// Hidden.
        /// </summary>
        public Quest addQuest(int quest_id) {
            Quest quest = new Quest();
            quest.id = quest_id;
            quest.state = (int)eQuestState.Hidden;

            Quest find = null;
            foreach (var q in quests) {
                if (q.id == quest_id) {
                    find = q;
                    break;
                }
            }
            if (find != null) {
                quests.Remove(find);
            }

            quests.Add(quest);

            return quest;
        }
    }

    /// <summary>
    /// ids stays null until clear() runs, so add, remove, isExists and isEmpty need a cleared
    /// block, such as one from getData&lt;T&gt;.
    /// </summary>
    [Serializable]
    public class IDList : DataBlockBase {
        /// <summary>
        /// Adding an id twice leaves one entry.
        /// </summary>
        public void add(int id) {
            if (ids.Contains(id)) {
                return;
            }

            ids.Add(id);
        }

        /// <summary>
        /// Removes the first occurrence; a missing id is ignored.
        /// </summary>
        public void remove(int id) {
            ids.Remove(id);
        }

        public bool isExists(int id) {
            foreach (var i in ids) {
                if (i == id) {
                    return true;
                }
            }
            return false;
        }

        public override bool isEmpty() {
            return ids.Count <= 0;
        }

        public override void clear() {
            ids = new List<int>();
        }

        public List<int> ids;
    }

    #endregion
}
