/*
 * Holds one slide's title, content, avatar and a nested ArrayList animation set. The two id
 * properties read the first entry of the first entry of the set, list within list within list, and
 * cache the parsed numbers. For example, an AnimationSet of [[["3","7"]]] gives a face id of 3 and
 * a body id of 7.
 */
using System.Collections;

namespace EvdaFen.SelbeTia
{
    public class CrossPromoSlide
    {
        private ArrayList animationSet = null;
        private string title = string.Empty;
        private string content = string.Empty;
        private string avatar = string.Empty;

        /// <summary>
        /// A value of -1 means not yet parsed, and any negative value makes the getter parse again.
        /// </summary>
        private int faceAnimId = -1;
        private int bodyAnimId = -1;

        public CrossPromoSlide()
        {

        }

        #region Properities

        public string Title
        {
            get
            {
                return title;
            }

            set
            {
                title = value;
            }
        }

        public string Content
        {
            get
            {
                return content;
            }

            set
            {
                content = value;
            }
        }

        public string Avatar
        {
            get
            {
                return avatar;
            }

            set
            {
                avatar = value;
            }
        }

        /// <summary>
        /// Replacing the set after an id has been read leaves the cached id in place.
        /// </summary>
        public ArrayList AnimationSet
        {
            get
            {
                return animationSet;
            }

            set
            {
                animationSet = value;
            }
        }

        /// <summary>
        /// Each level is checked for null and emptiness, and the result is 0 if any check fails.
        /// That 0 is not cached, so a set assigned later is still picked up. int.Parse throws
        /// FormatException when the element is not numeric text.
        /// </summary>
        public int FaceAnimId
        {
            get
            {
                if (faceAnimId < 0)
                {
                    if (AnimationSet != null && AnimationSet.Count > 0)
                    {
                        ArrayList set = AnimationSet[0] as ArrayList;
                        if (set != null && set.Count > 0)
                        {
                            ArrayList anim = set[0] as ArrayList;
                            if (anim != null && anim.Count > 0)
                            {
                                faceAnimId = int.Parse(anim[0].ToString());
                                return faceAnimId;
                            }
                        }
                    }
                }
                else
                {
                    return faceAnimId;
                }

                return 0;
            }
        }

        /// <summary>
        /// Follows the same path as FaceAnimId but needs at least two elements in the innermost
        /// list. With [[["3"]]] the face id is 3 and the body id is 0.
        /// </summary>
        public int BodyAnimId
        {
            get
            {
                if (bodyAnimId < 0)
                {
                    if (AnimationSet != null && AnimationSet.Count > 0)
                    {
                        ArrayList set = AnimationSet[0] as ArrayList;
                        if (set != null && set.Count > 0)
                        {
                            ArrayList anim = set[0] as ArrayList;
                            if (anim != null && anim.Count > 1)
                            {
                                bodyAnimId = int.Parse(anim[1].ToString());
                                return bodyAnimId;
                            }
                        }
                    }
                }
                else
                {
                    return bodyAnimId;
                }

                return 0;
            }
        }

        #endregion
    }
}
