create table hotels (hotelcode varchar(50), hotelname varchar(100), phone varchar(50), qlyip varchar(50), qlyport varchar(10), qlyname varchar(100));
create table t_xml_updown (id int primary key, yt varchar(10), zyt varchar(50), remark varchar(100), s_xml text, flag int default 0);
create table t_xml_down (orderno varchar(50) primary key, s_xml text, isupload int default 0);
