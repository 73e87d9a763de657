/*
 * Builds the live-class objects for a session in two steps. createLiveClass maps a RoleType to one
 * concrete class and returns null for any role not listed. Each concrete class, as the Ovo and
 * Small classes show, then calls one of the create...Delegate methods from its own constructor and
 * passes itself. Those methods all wrap the given object the same way: a Tc variant when
 * serviceType equals LiveType.NativeService, a Zj variant when it is 0, and null otherwise.
 */
namespace FenneNex.live {
    class LiveClassFactory {
        /// <summary>
        /// serviceType is passed unchanged to the chosen constructor; in the classes shown, it
        /// decides which delegate they build.
        /// </summary>
        public static LiveClass createLiveClass(int serviceType, RoleType roleType) {
            if (roleType == RoleType.largeTeacher) {
                return new LargeTeacherLiveClass(serviceType);
            } else if (roleType == RoleType.largeStudent) {
                return new LargeStudentLiveClass(serviceType);
            }else if (roleType == RoleType.largeAssistant) {
                return new LargeAssistantLiveClass(serviceType);
            }else if (roleType == RoleType.smallTeacher) {
                return new SmallTeacherLiveClass(serviceType);
            } else if (roleType == RoleType.smallStudent) {
                return new SmallStudentLiveClass(serviceType);
            }else if (roleType == RoleType.smallAssistant) {
                return new SmallAssistantLiveClass(serviceType);
            } else if (roleType == RoleType.otoTeacher) {
                return new OvoTeacherLiveClass(serviceType);
            } else if (roleType == RoleType.otoStudent) {
                return new OvoStudentLiveClass(serviceType);
            }
            // A role outside these eight yields null, which the caller has to handle.
            return null;
        }

        public static CommonLiveDelegateClass createCommonLiveClass(CommonLiveClass baseLiveClass, int serviceType) {
            CommonLiveDelegateClass newClass = null;
            // The NativeService test comes before the test for 0, so it takes precedence if both
            // would match.
            if (serviceType == LiveType.NativeService) {
                newClass = new CommonLiveTcClass(baseLiveClass);

            } else
            if (serviceType == 0) {
                newClass = new CommonLiveZjClass(baseLiveClass);

            }
            // Any other serviceType leaves newClass null. The callers shown store the result and
            // call it from Init without a check, so only these two values give a working class.
            return newClass;
        }
            /// <summary>
            /// Same Tc/Zj choice, for the large-teacher class.
            /// </summary>
            public static LargeTeacherDelegateLiveClass createLargeTeacherDelegateClass(LargeTeacherLiveClass baseLiveClass, int serviceType) {
            LargeTeacherDelegateLiveClass newClass = null;
            if (serviceType == LiveType.NativeService) {
                newClass = new LargeTeacherTcLiveClass(baseLiveClass);

            }else
            if (serviceType == 0) {
                newClass = new LargeTeacherZjLiveClass(baseLiveClass);

            }
            return newClass;
        }
        /// <summary>
        /// Same choice for the large-student class.
        /// </summary>
        public static LargeStudentDelegateLiveClass createLargeStudentDelegateClass(LargeStudentLiveClass baseLiveClass, int serviceType) {
            LargeStudentDelegateLiveClass newClass = null;
            if (serviceType == LiveType.NativeService) {
                newClass = new LargeStudentTcLiveClass(baseLiveClass);

            }else
            if (serviceType == 0) {
                newClass = new LargeStudentZjLiveClass(baseLiveClass);

            }
            return newClass;
        }
        /// <summary>
        /// Used by SmallTeacherLiveClass's constructor, which later calls preInitPanel,
        /// afterInitPanel and afterInitWebJs on the result.
        /// </summary>
        public static SmallTeacherDelegateLiveClass createSmallTeacherDelegateClass(SmallTeacherLiveClass baseLiveClass, int serviceType) {
            SmallTeacherDelegateLiveClass newClass = null;
            if (serviceType == LiveType.NativeService) {
                newClass = new SmallTeacherTcLiveClass(baseLiveClass);

            }else
            if (serviceType == 0) {
                newClass = new SmallTeacherZjLiveClass(baseLiveClass);

            }
            return newClass;
        }
        /// <summary>
        /// Used by SmallStudentLiveClass's constructor. SmallAssistantLiveClass also gets its
        /// delegate here, since it only chains to that constructor.
        /// </summary>
        public static SmallStudentDelegateLiveClass createSmallStudentDelegateClass(SmallStudentLiveClass baseLiveClass, int serviceType) {
            SmallStudentDelegateLiveClass newClass = null;
            if (serviceType == LiveType.NativeService) {
                newClass = new SmallStudentTcLiveClass(baseLiveClass);

            }else
            if (serviceType == 0) {
                newClass = new SmallStudentZjLiveClass(baseLiveClass);

            }
            return newClass;
        }
        /// <summary>
        /// Used by OvoTeacherLiveClass, which calls Init and the panel hooks on the result but
        /// never an InitWebJs of it.
        /// </summary>
        public static OvoTeacherDelegateLiveClass createOvoTeacherDelegateClass(OvoTeacherLiveClass baseLiveClass, int serviceType) {
            OvoTeacherDelegateLiveClass newClass = null;
            if (serviceType == LiveType.NativeService) {
                newClass = new OvoTeacherTcLiveClass(baseLiveClass);

            }else
            if (serviceType == 0) {
                newClass = new OvoTeacherZjLiveClass(baseLiveClass);

            }
            return newClass;
        }
        /// <summary>
        /// Used by OvoStudentLiveClass, which calls Init, both panel hooks and InitWebJs on the
        /// result.
        /// </summary>
        public static OvoStudentDelegateLiveClass createOvoStudentDelegateClass(OvoStudentLiveClass baseLiveClass, int serviceType) {
            OvoStudentDelegateLiveClass newClass = null;
            if (serviceType == LiveType.NativeService) {
                newClass = new OvoStudentTcLiveClass(baseLiveClass);

            }else
            if (serviceType == 0) {
                newClass = new OvoStudentZjLiveClass(baseLiveClass);

            }
            return newClass;
        }
        /// <summary>
        /// Takes the teacher base type that OvoTeacherLiveClass derives from.
        /// </summary>
        public static TeacherDelegateLiveClass createTeacherDelegateLiveClass(TeacherLiveClass baseLiveClass, int serviceType) {
            TeacherDelegateLiveClass newClass = null;
            if (serviceType == LiveType.NativeService) {
                newClass = new TeacherTcLiveClass(baseLiveClass);

            } else
            if (serviceType == 0) {
                newClass = new TeacherZjLiveClass(baseLiveClass);

            }
            return newClass;
        }

        /// <summary>
        /// Takes StudentLiveClass, the type OvoStudentLiveClass derives from.
        /// </summary>
        public static StudentDelegateLiveClass createStudentDelegateLiveClass(StudentLiveClass baseLiveClass, int serviceType) {
            StudentDelegateLiveClass newClass = null;
            if (serviceType == LiveType.NativeService) {
                newClass = new StudentTcLiveClass(baseLiveClass);

            } else
            if (serviceType == 0) {
                newClass = new StudentZjLiveClass(baseLiveClass);

            }
            return newClass;
        }

        /// <summary>
        /// Accepts any LiveClass, so it can give a delegate to an object of any role.
        /// </summary>
        public static BaseDelegateLiveClass createBaseDelegateLiveClass(LiveClass baseLiveClass, int serviceType) {
            BaseDelegateLiveClass newClass = null;
            if (serviceType == LiveType.NativeService) {
                newClass = new BaseTcLiveClass(baseLiveClass);

            } else
            if (serviceType == 0) {
                newClass = new BaseZjLiveClass(baseLiveClass);

            }
            return newClass;
        }
    }
}
