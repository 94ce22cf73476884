namespace SafConfigExInterface.classUser
{
    /// <summary>
    /// 用户
    /// </summary>
    public class CUserBase
    {
        /// <summary>
        /// 用户权限 (8901: DEFALT_USER .. Administration; 8903: User .. SuperAdmin)
        /// </summary>
        public enum ENUM_Authority
        {
            DEFALT_USER,
            USER,
            SuperUser,
            Manufacturer,
            Administration,
            User,
            Advu,
            Engr,
            Admin,
            SuperAdmin
        }

        public ENUM_Authority m_eAuthority;

        /// <summary>
        /// 通信密码
        /// </summary>
        public ushort m_CommPassword;
    }
}
