CREATE TABLE people (id INT, name VARCHAR(4), born DATETIME, height FLOAT, visits BIGINT, active BIT);
INSERT INTO people VALUES (1, 'Ada', '1815-12-10 08:30:00', 1.65, 3000000000, 1),
  (2, 'Alan', '1912-06-23', 1.8, -7, 0), (3, NULL, NULL, NULL, NULL, NULL);
CREATE TABLE notes (tag TINYINT, note VARCHAR(300));
INSERT INTO notes VALUES (200, 'hi');
