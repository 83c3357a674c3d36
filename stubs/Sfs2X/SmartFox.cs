namespace Sfs2X { public class SmartFox {} }
