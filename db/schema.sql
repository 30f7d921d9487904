-- EvreTix user magazine module: users and their picture magazines
CREATE TABLE IF NOT EXISTS Users (
    UserID serial PRIMARY KEY,
    UserName varchar(50) NOT NULL UNIQUE,
    Password char(32) NOT NULL -- md5 of the password
);

CREATE TABLE IF NOT EXISTS UserMagazine (
    ID serial PRIMARY KEY,
    UserID int NOT NULL REFERENCES Users,
    MagName varchar(100) NOT NULL,
    MagPic varchar(255),
    Synopsis text,
    Url varchar(255),      -- picture folder, relative to the site root
    MusicUrl varchar(255),
    Backgroud varchar(255),
    Magclass varchar(100),
    IsOpen int NOT NULL DEFAULT 1,
    IsRepeat int NOT NULL DEFAULT 1,
    CreatTime timestamp NOT NULL DEFAULT now()
);
