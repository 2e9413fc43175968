namespace Dornedex.DataScanner.Type {
    /// <summary>
    /// The token is class to be pass between the page and the APIs as the token need to be user based.
    /// </summary>
    public class Token {
        /// <summary>
        /// Token is a class, so every holder of one instance sees a change made through any of
        /// them. One instance per signed-in user keeps sessions apart.
        /// </summary>
        private string cookie;
        private string username;
        private string password;
        private string sitename;
        private string viewname;
        private string usertype;
        private string fullname;

        /// <summary>
        /// SiteId and ExamId are ints here but strings on AnswerSheet, so copying between the two
        /// needs a conversion in each direction.
        /// </summary>
        private int siteid;
        private int examid;

        /// <summary>
        /// This cookie used to maintain the state of the server
        /// </summary>
        public string Cookie {
            get {
                return cookie;
            }
            set {
                // Setters store the value unchanged with no checks, so null or empty strings are
                // accepted and returned as given.
                cookie = value;
            }
        }
        /// <summary>
        /// User Name used now.
        /// </summary>
        public string UserName {
            get {
                return username;
            }
            set {
                username = value;
            }
        }
        /// <summary>
        /// Password for use name used now.
        /// </summary>
        public string Password {
            get {
                return password;
            }
            set {
                password = value;
            }
        }
        /// <summary>
        /// currently site user.
        /// </summary>
        public string SiteName {
            get {
                return sitename;
            }
            set {
                sitename = value;
            }
        }
        /// <summary>
        /// current level of the users
        /// </summary>
        public string ViewName {
            get {
                return viewname;
            }
            set {
                viewname = value;
            }
        }
        /// <summary>
        /// Like Site USER or Stat USER
        /// </summary>
        public string UserType {
            get {
                return usertype;
            }
            set {
                usertype = value;
            }
        }
        /// <summary>
        /// Like Teacher Firstname lastname
        /// </summary>
        public string FullName {
            get {
                return fullname;
            }
            set {
                fullname = value;
            }
        }
        /// <summary>
        /// Site Id of the user
        /// </summary>
        public int SiteId {
            get {
                return siteid;
            }
            set {
                siteid = value;
            }
        }
        /// <summary>
        /// Site Exam Id in which user is looking upon.
        /// </summary>
        public int ExamId {
            get {
                return examid;
            }
            set {
                examid = value;
            }
        }
    }
}
