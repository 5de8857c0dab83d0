/*
 * Wraps a KeyFigureComment for COM, forwarding each property to its fields. Created, LastModified
 * and Type are read-only here, so COM callers can see but not set them. PeriodStart and PeriodEnd
 * both call EnsurePeriodExists before touching the period.
 */
using System;
using Foretagsplatsen.Api2.Entities.Comments;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("D296FBE3-EFE3-4B69-8061-13B0228C7386")]
    [ClassInterface(ClassInterfaceType.None)]
    public class KeyFigureCommentClass : IKeyFigureComment
    {
        public KeyFigureComment KeyFigureComment { get; set; }
        public KeyFigureCommentClass()
        {
            KeyFigureComment = new KeyFigureComment();
        }

        public string Author
        {
            get { return KeyFigureComment.author; }
            set { KeyFigureComment.author = value; }
        }

        public DateTime Created
        {
            get { return KeyFigureComment.created; }
        }

        public string Id
        {
            get { return KeyFigureComment.id; }
            set { KeyFigureComment.id = value; }
        }

        public string KeyFigureType
        {
            get { return KeyFigureComment.keyFigureType; }
            set { KeyFigureComment.keyFigureType = value; }
        }

        public DateTime LastModified
        {
            get { return KeyFigureComment.lastModified; }
        }

        public string Message
        {
            get { return KeyFigureComment.message; }
            set { KeyFigureComment.message = value; }
        }

        /// <summary>
        /// Even a read creates the period when it is missing. After reading PeriodStart on a
        /// comment without one, period is no longer null, and the value returned is whatever a new
        /// Period holds.
        /// </summary>
        public DateTime PeriodStart
        {
            get
            {
                EnsurePeriodExists();
                return KeyFigureComment.period.start;
            }
            set
            {
                EnsurePeriodExists();
                KeyFigureComment.period.start = value;
            }
        }

        public DateTime PeriodEnd
        {
            get
            {
                EnsurePeriodExists();
                return KeyFigureComment.period.end;
            }
            set
            {
                EnsurePeriodExists();
                KeyFigureComment.period.end = value;
            }
        }

        public string Type
        {
            get { return KeyFigureComment.type; }
        }

        /// <summary>
        /// Replaces a null period with a new Period and leaves an existing one in place, so start
        /// and end set separately land on the same object.
        /// </summary>
        private void EnsurePeriodExists()
        {
            if (KeyFigureComment.period == null)
            {
                KeyFigureComment.period = new global::Foretagsplatsen.Api2.Entities.Period();
            }
        }
    }
}
