CREATE TABLE Link (Platform TEXT, Game TEXT, Url TEXT);
INSERT INTO Link VALUES ('ANDROID', 'NAMEGAME', 'https://play.google.com/store/apps/details?id=com.example.namegame');

CREATE TABLE Language (IDKEY TEXT, Label TEXT, Text TEXT);
INSERT INTO Language VALUES ('EN', 'Play', 'Play'), ('EN', 'Top', 'Leaderboard'), ('FR', 'Play', 'Jouer'), ('FR', 'Top', 'Classement');
