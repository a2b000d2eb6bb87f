using qlyPublicLibary;
using Xunit;

//The tests share one PostgreSQL database and one service stand-in.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    static class Db
    {
        //A DbOperation connected as MainWindow connects it, on empty tables.
        public static DbOperation Fresh()
        {
            DbOperation db = new DbOperation();
            Assert.True(db.ConncetDateBase());
            Exec(db, "drop table if exists hotels; drop table if exists t_xml_updown; drop table if exists t_xml_down");
            db.UpdateDateBase();
            return db;
        }

        public static int Exec(DbOperation db, string sql)
        {
            db._command.CommandText = sql;
            return db._command.ExecuteNonQuery();
        }

        public static object Scalar(DbOperation db, string sql)
        {
            db._command.CommandText = sql;
            return db._command.ExecuteScalar();
        }

        //A row as the PMS writes it into t_xml_updown.
        public static void Row(DbOperation db, int id, string yt, string zyt, string remark, string xml, int flag)
        {
            Exec(db, string.Format("insert into t_xml_updown (id, yt, zyt, remark, s_xml, flag) values ({0}, '{1}', '{2}', '{3}', '{4}', {5})", id, yt, zyt, remark, xml, flag));
        }
    }
}
