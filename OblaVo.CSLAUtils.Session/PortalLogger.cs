/*
 * Provides begin and end hooks around portal calls; both method bodies are empty.
 */
namespace OblaVo.CSLAUtils.Session
{
    public static class PortalLogger
    {
        public static void BeginLogPortalCall(string objectName, PortalOpType opType)
        {
        }

        public static void EndLogPortalCall(string objectName, PortalOpType opType)
        {
        }
    }

}
